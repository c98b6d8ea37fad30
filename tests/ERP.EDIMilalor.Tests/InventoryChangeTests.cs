/*
 * Tests SendAllInventoryChange mode, which reports the reels consumed by yesterday's documents on
 * the corrugator machine. The seeded machines, documents, rows, pallet links and fields decide
 * which documents are elaborated or skipped, which pallets become line items, and when a father
 * pallet is reported in place of its child. The second test covers how the corrugator is found and
 * what happens when none is.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ERP.EDIMilalor.Tests
{
    public class InventoryChangeTests
    {
        /// <summary>
        /// Computed once, when the class is first used, relative to the clock, because the mode
        /// only looks at yesterday's documents.
        /// </summary>
        private static readonly string Yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + " 10:30:00";
        private static readonly string TwoDaysAgo = DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd") + " 23:00:00";

        [Fact]
        public void PostsYesterdaysRollStatusDocumentsOnTheCorrugator()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 6);
            // Machine 2 is the configured corrugator (group 1, code ONDU1). Products 1 and 2 have a
            // live supplier-597 reference, product 3 a deleted one. Pallets 100 and 104 came in on
            // "M1" with a SKU; 101 came in on "M1" without one; 103 is a child of 104 made on the
            // corrugator, leaving on the same row; 105 is a child whose father left on another row.
            using (var run = new ProgramRun($@"
INSERT INTO Machines (Id, MachineGroupId, Code) VALUES (1, 1, 'OTHER'), (2, 1, 'ONDU1'), (3, 2, 'ONDU1');
INSERT INTO TransactionTypes (Id, Code) VALUES (1, 'M1'), (5, 'RS');
INSERT INTO ProductSupplierReferences (ProductId, SupplierId, IsDeleted) VALUES (1, 597, 0), (2, 597, 0), (3, 597, 1), (3, 598, 0);
INSERT INTO ProductTransactions (Id, DocumentNumber, DocumentDate, StateId, TransactionTypeId, DepositId, MachineId, IsDeleted) VALUES
    (10, 'IN-{id}', '2001-01-01 00:00:00', 13, 1, 20, NULL, 0), (11, 'RS-1-{id}', '{Yesterday}', 13, 5, 20, 2, 0),
    (12, 'RS-2-{id}', '{Yesterday}', 13, 5, 20, 2, 0), (13, 'RS-OLD-{id}', '{TwoDaysAgo}', 13, 5, 20, 2, 0),
    (14, 'RS-OTHER-{id}', '{Yesterday}', 13, 5, 20, 1, 0), (15, 'RS-DEL-{id}', '{Yesterday}', 13, 5, 20, 2, 1);
INSERT INTO ProductTransactionRows (Id, ProductTransactionId, RowNumber, ProductId, IsDeleted) VALUES
    (100, 10, 1, 1, 0), (110, 11, 1, 1, 0), (111, 11, 2, 3, 0), (112, 11, 3, 1, 1), (120, 12, 1, 1, 0), (130, 13, 1, 1, 0), (140, 14, 1, 1, 0), (150, 15, 1, 1, 0);
INSERT INTO Pallets (Id, ExternalReference, ProductId, Quantity, InboundProductTransactionRowId, OutboundProductTransactionRowId, FatherPalletId) VALUES
    (100, 'REEL00011234', 1, 850.4, 100, 110, NULL), (101, 'REEL00025678', 1, 700, 100, 110, NULL), (102, 'REEL00039999', 3, 600, 100, 111, NULL),
    (104, 'FATHER00011111', 1, -512.6, 100, 110, NULL), (103, 'CHILD00012222', 1, 300, 110, 110, 104), (105, 'CHILD00023333', 1, 300, 110, 120, 104);
INSERT INTO ProductTransactionRowPallets (ProductTransactionRowId, PalletId, IsDeleted) VALUES
    (110, 100, 0), (110, 101, 0), (110, 103, 0), (110, 104, 1), (111, 102, 0), (112, 100, 0), (120, 101, 0), (120, 105, 0),
    (130, 100, 0), (140, 100, 0), (150, 100, 0);
INSERT INTO AdditionalFields (AdditionalFieldDefinitionId, RecordId, Value, IsDeleted) VALUES
    (6, 100, 'SKU-A-{id}', 0), (6, 104, 'SKU-F-{id}', 0), (5, 101, '1000', 0), (6, 101, 'SKU-OLD', 1);"))
            {
                string output = run.Run("-m", "SendAllInventoryChange");

                // RS-1 yields lines. RS-2 is skipped because its pallets give none: 101 has only a
                // deleted SKU field, and child 105's father left on row 110. RS-OLD is two days
                // old, RS-OTHER is on machine 1 and RS-DEL is deleted, so none of them is
                // mentioned.
                Assert.Contains($"Correctly elaboratedRS-1-{id}!!", output);
                Assert.Contains($"SKIPPEDRS-2-{id}!!", output);
                Assert.DoesNotContain("RS-OLD", output);
                Assert.DoesNotContain("RS-OTHER", output);
                Assert.DoesNotContain("RS-DEL", output);

                string folder = Path.Combine(run.Desktop, "EDI", "InventoryChange");
                // Only the sent message and its response are written, and only for the elaborated
                // document.
                Assert.Equal(new[] { $"RS-1-{id}.xml", $"RS-1-{id}_response.xml" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal));
                string sent = File.ReadAllText(Path.Combine(folder, $"RS-1-{id}.xml"));
                // For pallet 100 the barcode is the external reference minus its last four
                // characters (REEL00011234 → REEL0001), and 850.4 kg rounds to 850.
                Assert.Contains($"<InventoryChangeLineItemNumber>1</InventoryChangeLineItemNumber><InventoryChangeReference InventoryChangeReferenceType=\"DeliveryNoteReference\" AssignedBy=\"LocationParty\">VMI</InventoryChangeReference><Product><ProductIdentifier Agency=\"Supplier\" ProductIdentifierType=\"SKUCode\">SKU-A-{id}</ProductIdentifier><ProductReference ProductReferenceType=\"Reel\" AssignedBy=\"Supplier\"><Identifier IdentifierCodeType=\"Supplier\" IdentifierType=\"Barcode\">REEL0001</Identifier><Quantity QuantityType=\"NetWeight\"><Value UOM=\"Kilogram\">850</Value>", sent);
                Assert.Contains($"<InventoryChangeLineItemNumber>2</InventoryChangeLineItemNumber>", sent);
                // Pallet 104's own link is deleted, but its child 103 leaves on the same row 110.
                // The father is therefore reported, with its weight as a positive whole number:
                // −512.6 → 513.
                Assert.Contains($"SKU-F-{id}</ProductIdentifier><ProductReference ProductReferenceType=\"Reel\" AssignedBy=\"Supplier\"><Identifier IdentifierCodeType=\"Supplier\" IdentifierType=\"Barcode\">FATHER0001</Identifier><Quantity QuantityType=\"NetWeight\"><Value UOM=\"Kilogram\">513</Value>", sent);
                // There is no third line: 101 lacks a live SKU, 102 sits on row 111 whose product
                // 3 has only a deleted supplier-597 reference, and row 112 is deleted.
                Assert.DoesNotContain("<InventoryChangeLineItemNumber>3</InventoryChangeLineItemNumber>", sent);
                Assert.Contains("<Value UOM=\"Reel\">2</Value></TotalQuantity></InventoryChangeSummary>", sent);
                Assert.Contains("received: 2 line items, 2 reels", File.ReadAllText(Path.Combine(folder, $"RS-1-{id}_response.xml")));
                Assert.Equal(sent, Assert.Single(SupplierService.Received("InventoryChange", $"SKU-A-{id}")));
            }
        }

        [Fact]
        public void CorrugatorFallsBackToFirstOfItsGroupOrIsReportedMissing()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var run = new ProgramRun($@"
INSERT INTO Machines (Id, MachineGroupId, Code, IsDeleted) VALUES (6, 2, 'ONDU1', 0), (7, 1, 'ONDU1', 1), (8, 1, 'OTHER', 0);
INSERT INTO TransactionTypes (Id, Code) VALUES (5, 'RS');
INSERT INTO ProductTransactions (Id, DocumentNumber, DocumentDate, StateId, TransactionTypeId, DepositId, MachineId) VALUES
    (1, 'RS-8-{id}', '{Yesterday}', 13, 5, 20, 8), (2, 'RS-6-{id}', '{Yesterday}', 13, 5, 20, 6);"))
            {
                string output = run.Run("-m", "SendAllInventoryChange");
                // Machine 7, the group-1 ONDU1, is deleted, so machine 8 of group 1 is used. RS-6
                // on machine 6 is ignored although coded ONDU1, since it is in group 2. RS-8 has
                // no rows, hence SKIPPED.
                Assert.Contains($"SKIPPEDRS-8-{id}!!", output);
                Assert.DoesNotContain("RS-6", output);

                run.Execute("UPDATE Machines SET IsDeleted = 1 WHERE Id = 8");
                // With no live machine left in group 1, the run reports that no corrugator exists.
                Assert.Contains("Error elaborating: No Corrugator found", run.Run("-m", "SendAllInventoryChange"));
            }
        }
    }
}
