/*
 * Feeds delivery notes through the supplier service folder, runs Inbound mode over a date window
 * and reads back the documents, rows, pallets and extra fields that were stored. The first test
 * checks what each note becomes and that a second run over the same window adds nothing. The
 * second test checks that a note with an unknown product is dropped whole while other notes still
 * load, and that administrators get a notification.
 */
using System;
using System.Linq;
using Xunit;

namespace ERP.EDIMilalor.Tests
{
    public class InboundTests
    {
        // Supplier 597 with its deposit 20 and terms, deposit 9 for notes without a VMI order,
        // the "M1" type, two products (brand + weight padded to 3 + width) and a price.
        private const string MasterData = @"
INSERT INTO Deposits (Id, DefaultInboundLocationId) VALUES (9, 900), (20, 2000);
INSERT INTO Suppliers (Id, DepositId, PaymentMethodId, DeadlineId, CarriageTypeId, TransportTypeId, CurrencyId, Discount2)
    VALUES (597, 20, 3, 4, 5, 6, 1, 2.5);
INSERT INTO TransactionTypes (Id, Code) VALUES (1, 'M1'), (65, 'IN');
INSERT INTO ComboBoxItems (Id) VALUES (13);
INSERT INTO ExchangeRates (CurrencyId, Date, ExchangeRateValue) VALUES (1, '2000-01-01 00:00:00', 1.05), (1, '2000-06-01 00:00:00', 1.1);
INSERT INTO Products (Id, ExternalCode, Description1) VALUES (1, 'KRAFT0801200', 'Kraft 80'), (2, 'TEST1251500', 'Test 125');
INSERT INTO PurchaseCatalogs (Id, ProductId, SupplierId, EffectiveDate, ExpirationDate) VALUES (1, 1, 597, '2000-01-01 00:00:00', '2999-12-31 00:00:00');
INSERT INTO PurchaseCatalogRows (PurchaseCatalogId, ValuePerUnit) VALUES (1, 0.65);";

        [Fact]
        public void RecordsEachNoteOfTheWindowOnce()
        {
            // The letters A, B and C in front of the id give the notes a known order for ORDER BY
            // DocumentNumber.
            string id = Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var supplier = new SupplierService())
            using (var run = new ProgramRun(MasterData))
            {
                // Each tuple is brand, grammage, width, diameter, package count, per-package
                // kilograms and package code. KRAFT 80 1200 matches product 1's code KRAFT0801200
                // once the weight is padded to 080.
                string vmi = supplier.AddDeliveryNote("A" + id, new DateTime(2001, 3, 10), "VMI-001",
                    ("KRAFT", 80, 1200, 1000, 2, "850.5", "PKGA0001"), ("TEST", 125, 1500, 1100, 3, "700", "PKGA0002"));
                string plain = supplier.AddDeliveryNote("B" + id, new DateTime(2001, 3, 12), "PO-77", ("KRAFT", 80, 1200, 900, 1, "640.25", "PKGB0001"));
                string outside = supplier.AddDeliveryNote("C" + id, new DateTime(2001, 3, 13), "VMI-002", ("KRAFT", 80, 1200, 900, 1, "10", "PKGC0001"));

                // Dates are day/month/year, so the window runs from 10 to 12 March 2001 and note C
                // of the 13th is left out.
                string output = run.Run("-m", "Inbound", "-s", "10/03/2001", "-e", "12/03/2001");

                Assert.Contains("Loading " + vmi + "...", output);
                Assert.Contains("Loading " + plain + "...", output);
                Assert.DoesNotContain(outside, output);
                // A VMI order gives deposit 20 and type 'M1', a plain order deposit 9 and type
                // 'IN'. The supplier's Discount2 of 2.5 lands in Discount1, and 1.1 is the more
                // recent of the two exchange rates before the note date.
                Assert.Equal(new[]
                {
                    $"A{id}|2001-03-10 00:00:00|20|1|13|597|3|4|5|6|1|2.5|0|1.1",
                    $"B{id}|2001-03-12 00:00:00|9|65|13|597|3|4|5|6|1|2.5|0|1.1",
                }, run.Query(@"SELECT DocumentNumber, strftime('%Y-%m-%d %H:%M:%S', DocumentDate), DepositId, TransactionTypeId, StateId, SupplierId,
                    PaymentMethodId, DeadlineId, CarriageTypeId, TransportTypeId, CurrencyId, Discount1, Discount2, ExchangeRateValue
                    FROM ProductTransactions ORDER BY DocumentNumber"));
                // MainQuantity is the per-package weight times the package count (850.5 × 2 =
                // 1701, 700 × 3 = 2100) and UdcNumber is the count. Only product 1 has a catalog
                // price, so product 2 gets 0.
                Assert.Equal(new[] { "A|1|1|1701|2|0.65", "A|2|2|2100|3|0", "B|1|1|640.25|1|0.65" }, run.Query(@"SELECT substr(t.DocumentNumber, 1, 1), r.RowNumber,
                    r.ProductId, r.MainQuantity, r.UdcNumber, r.ValuePerUnit FROM ProductTransactionRows r JOIN ProductTransactions t ON t.Id = r.ProductTransactionId ORDER BY t.DocumentNumber, r.RowNumber"));

                var pallets = run.Query(@"SELECT p.ExternalReference, p.Quantity, p.DepositLocationId, p.Sscc, p.Barcode,
                    (SELECT Value FROM AdditionalFields WHERE RecordId = p.Id AND AdditionalFieldDefinitionId = 5),
                    (SELECT Value FROM AdditionalFields WHERE RecordId = p.Id AND AdditionalFieldDefinitionId = 6)
                    FROM Pallets p JOIN ProductTransactionRowPallets rp ON rp.PalletId = p.Id ORDER BY p.ExternalReference, p.Id").Select(x => x.Split('|')).ToList();
                // There is one pallet per package, placed at the default inbound location of the
                // note's deposit: 2000 for deposit 20, 900 for deposit 9.
                Assert.Equal(new[] { "PKGA0001|850.5|2000", "PKGA0001|850.5|2000", "PKGA0002|700|2000", "PKGA0002|700|2000", "PKGA0002|700|2000", "PKGB0001|640.25|900" },
                    pallets.Select(x => string.Join("|", x.Take(3))));
                // Field 5 holds the diameter, and field 6 holds brand, padded weight, diameter and
                // width, as in KRAFT + 080 + 1000 + 1200. The inventory tests send field 6 as the
                // SKU code.
                Assert.Equal(new[] { "1000|KRAFT08010001200", "1000|KRAFT08010001200", "1100|TEST12511001500", "1100|TEST12511001500", "1100|TEST12511001500", "900|KRAFT0809001200" },
                    pallets.Select(x => x[5] + "|" + x[6]));
                foreach (var pallet in pallets)
                {
                    string sscc = pallet[3];
                    Assert.Matches("^08012345[0-9]{10}$", sscc);
                    Assert.Equal(sscc, pallet[4]);
                    // SSCC check digit: the first 17 digits are weighted 3, 1, 3, … from the left.
                    // A weighted sum of 87 would give (10 − 7) % 10 = 3.
                    int sum = sscc.Take(17).Select((c, i) => (c - '0') * (i % 2 == 0 ? 3 : 1)).Sum();
                    Assert.Equal((10 - sum % 10) % 10, sscc[17] - '0');
                }

                // Rerunning the same window must neither fail nor duplicate, so the counts stay at
                // 2 notes, 3 rows, 6 pallets and 12 fields, two per pallet.
                Assert.DoesNotContain("Exception", run.Run("-m", "Inbound", "-s", "10/03/2001", "-e", "12/03/2001"));
                Assert.Equal(new[] { "2|3|6|12" }, run.Query(@"SELECT (SELECT count(*) FROM ProductTransactions), (SELECT count(*) FROM ProductTransactionRows),
                    (SELECT count(*) FROM Pallets), (SELECT count(*) FROM AdditionalFields)"));
            }
        }

        [Fact]
        public void NoteWithUnknownProductSavesNothingAndNotifiesAdministrators()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var supplier = new SupplierService())
            using (var run = new ProgramRun(MasterData))
            {
                // The second line's code NOPE0901300 matches no product, so the whole note must be
                // skipped, including its valid KRAFT line.
                supplier.AddDeliveryNote("U" + id, new DateTime(2002, 5, 6), "VMI-003",
                    ("KRAFT", 80, 1200, 1000, 1, "500", "PKGU0001"), ("NOPE", 90, 1300, 1000, 2, "400", "PKGU0002"));
                supplier.AddDeliveryNote("K" + id, new DateTime(2002, 5, 6), "VMI-004", ("KRAFT", 80, 1200, 1000, 1, "500", "PKGK0001"));

                // A 2002 window, apart from the other test's 2001 notes, so neither run picks up
                // the other's files.
                run.Run("-m", "Inbound", "-s", "06/05/2002", "-e", "06/05/2002");

                Assert.Equal(new[] { "K" + id }, run.Query("SELECT DocumentNumber FROM ProductTransactions"));
                // Only note K's single row is stored, and it points at transaction 1.
                Assert.Equal(new[] { "1|1" }, run.Query("SELECT count(*), sum(ProductTransactionId) FROM ProductTransactionRows"));
                Assert.Equal(new[] { "1|1|EDI SAICA: ERROR ALBARAN ENTRADA|Missing product: NOPE0901300" },
                    run.Query("SELECT Recipient, Number, Subject, Text FROM NotificationMessages"));
            }
        }
    }
}
