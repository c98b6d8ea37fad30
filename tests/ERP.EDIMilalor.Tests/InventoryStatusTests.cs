/*
 * Tests SendInventory mode, which sends the stock of reels held at the end of yesterday. The seed
 * mixes pallets held at that point with ones that arrived today, left earlier, were deleted, or
 * belong to excluded rows, products or document types. The test checks the single timestamped
 * message, its response and what the supplier service received.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ERP.EDIMilalor.Tests
{
    public class InventoryStatusTests
    {
        [Fact]
        public void PostsTheStockHeldAtTheEndOfYesterday()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 6);
            // Times are relative to today: yesterday evening counts as held, today's morning falls
            // after the cut, and two days ago falls before it.
            string yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + " 18:00:00";
            string today = DateTime.Today.ToString("yyyy-MM-dd") + " 06:00:00";
            string earlier = DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd") + " 12:00:00";
            // Products 1 and 2 are in stock; 3 lacks the supplier-597 reference, 4 a live paper
            // type range. Documents: 1 "M1" yesterday, 2 "M1" today, 3 "M1" yesterday with a
            // suspended row, 4 another inbound type, 5 shipped today, 6 shipped two days ago.
            using (var run = new ProgramRun($@"
INSERT INTO Products (Id) VALUES (1), (2), (3), (4);
INSERT INTO TransactionTypes (Id, Code) VALUES (1, 'M1'), (2, 'OUT'), (3, 'IN');
INSERT INTO PaperTypes (Id, IsDeleted) VALUES (1, 0), (2, 1);
INSERT INTO PaperTypeProductRanges (PaperTypeId, ProductId, IsDeleted) VALUES (1, 1, 0), (1, 2, 0), (1, 3, 0), (2, 4, 0), (1, 4, 1);
INSERT INTO ProductSupplierReferences (ProductId, SupplierId, IsDeleted) VALUES (1, 597, 0), (2, 597, 0), (3, 597, 1), (4, 597, 0);
INSERT INTO ProductTransactions (Id, DocumentNumber, DocumentDate, StateId, TransactionTypeId, DepositId) VALUES
    (1, 'D1', '{yesterday}', 13, 1, 20), (2, 'D2', '{today}', 13, 1, 20), (3, 'D3', '{earlier}', 13, 1, 20),
    (4, 'D4', '{earlier}', 13, 3, 20), (5, 'D5', '{today}', 13, 2, 20), (6, 'D6', '{earlier}', 13, 2, 20);
INSERT INTO ProductTransactionRows (Id, ProductTransactionId, RowNumber, ProductId, IsSuspended) VALUES
    (1, 1, 1, 1, 0), (2, 2, 1, 1, 0), (3, 3, 1, 2, 1), (4, 4, 1, 2, 0), (5, 5, 1, 1, 0), (6, 6, 1, 1, 0);
INSERT INTO Pallets (Id, ExternalReference, ProductId, Quantity, InboundProductTransactionRowId, OutboundProductTransactionRowId, IsDeleted) VALUES
    (200, 'P1A{id}AAAA', 1, 850.4, 1, NULL, 0), (201, 'P1B{id}BBBB', 1, 700.6, 1, 5, 0), (202, 'P1C{id}CCCC', 1, 100, 1, 6, 0),
    (203, 'P1D{id}DDDD', 1, 100, 1, NULL, 1), (204, 'P2A{id}EEEE', 2, 640, 1, NULL, 0), (205, 'P2B{id}FFFF', 2, 100, 3, NULL, 0),
    (206, 'P3A{id}GGGG', 3, 100, 1, NULL, 0), (207, 'P1E{id}HHHH', 1, 100, 2, NULL, 0), (208, 'P4A{id}IIII', 4, 100, 1, NULL, 0),
    (209, 'P2C{id}JJJJ', 2, 100, 4, NULL, 0);
INSERT INTO AdditionalFields (AdditionalFieldDefinitionId, RecordId, Value) VALUES (6, 200, 'SKU1-{id}'), (6, 201, 'SKU1B-{id}'), (6, 204, 'SKU2-{id}');"))
            {
                // The program creates its missing log folder.
                string folder = Path.Combine(run.Desktop, "EDI", "InventoryStatus");
                // A non-recursive delete is enough because the folder was just made and is empty.
                Directory.Delete(folder);
                DateTime started = DateTime.Now;
                string output = run.Run("-m", "SendInventory");

                // Trim strips a trailing carriage return, which the pattern's dot would keep on
                // lines ending in \r\n.
                var created = Regex.Matches(output, "CreatedFile (.*)").Select(x => x.Groups[1].Value.Trim()).ToList();
                Assert.Equal(2, created.Count);
                string name = Path.GetFileNameWithoutExtension(created[0]);
                Assert.Equal(Path.Combine(folder, name + ".xml"), created[0]);
                Assert.Equal(Path.Combine(folder, name + "_response.xml"), created[1]);
                // File names are local timestamps in ddMMyyyyHHmmss, which drop the fraction of a
                // second. A file made at 10:15:30.7 is named 10:15:30, earlier than started, which
                // the one-second slack allows.
                DateTime stamp = DateTime.ParseExact(name, "ddMMyyyyHHmmss", CultureInfo.InvariantCulture);
                Assert.InRange(stamp, started.AddSeconds(-1), DateTime.Now);

                string sent = File.ReadAllText(created[0]);
                string reel = "<ProductReference ProductReferenceType=\"Reel\" AssignedBy=\"Supplier\"><Identifier IdentifierCodeType=\"Supplier\" IdentifierType=\"Barcode\">{0}</Identifier><Quantity QuantityType=\"NetWeight\"><Value UOM=\"Kilogram\">{1}</Value></Quantity></ProductReference>";
                Assert.Contains("<InventoryStatusLineItem><InventoryStatusLineItemNumber>1</InventoryStatusLineItemNumber><Product><ProductIdentifier Agency=\"Supplier\" ProductIdentifierType=\"SKUCode\">SKU1-" + id + "</ProductIdentifier>"
                    + string.Format(reel, "P1A" + id, "850") + string.Format(reel, "P1B" + id, "701") + "</Product><Quantity><Value UOM=\"reels\">2</Value></Quantity></InventoryStatusLineItem>"
                    + "<InventoryStatusLineItem><InventoryStatusLineItemNumber>2</InventoryStatusLineItemNumber><Product><ProductIdentifier Agency=\"Supplier\" ProductIdentifierType=\"SKUCode\">SKU2-" + id + "</ProductIdentifier>"
                    + string.Format(reel, "P2A" + id, "640") + "</Product><Quantity><Value UOM=\"reels\">1</Value></Quantity></InventoryStatusLineItem>"
                    + "<InventoryStatusSummary><TotalNumberOfLineItems>2</TotalNumberOfLineItems><TotalQuantity><Value UOM=\"reels\">3</Value></TotalQuantity></InventoryStatusSummary>", sent);
                // Product 2 gives only 204, since 205 came on a suspended row and 209 on a
                // non-'M1' document. Products 3 and 4 drop out for lacking a live supplier-597
                // reference and a live paper type range, so the totals are 2 lines and 3 reels.
                Assert.Contains("received: 2 line items, 3 reels", File.ReadAllText(created[1]));
                Assert.Equal(sent, Assert.Single(SupplierService.Received("InventoryStatus", "SKU1-" + id)));
            }
        }
    }
}
