/*
 * Checks the GoodReceipt mode end to end. The database is seeded with an 'M1' document and an 'RS'
 * document, then the program is run with and without a document number. Only the 'M1' document may
 * produce an XML file, a response file and one message at the supplier service; the other runs
 * produce nothing.
 */
using System;
using System.IO;
using Xunit;

namespace ERP.EDIMilalor.Tests
{
    public class GoodReceiptTests
    {
        [Fact]
        public void PostsTheGoodsReceiptOfAnInboundDocumentAndNothingWithoutOne()
        {
            // Six hex characters of a fresh GUID keep the document numbers unique. The supplier
            // service's received folder outlives the run, and Received filters by this text.
            string id = Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var run = new ProgramRun($@"
INSERT INTO TransactionTypes (Id, Code) VALUES (1, 'M1'), (2, 'RS');
INSERT INTO ProductTransactions (Id, DocumentNumber, DocumentDate, StateId, TransactionTypeId, DepositId) VALUES
    (1, 'GR-{id}', '2003-04-05 00:00:00', 13, 1, 20), (2, 'RS-{id}', '2003-04-05 00:00:00', 13, 2, 20);
INSERT INTO ProductTransactionRows (ProductTransactionId, RowNumber, ProductId, MainQuantity, IsDeleted) VALUES
    (1, 1, 1, 1701, 0), (1, 2, 2, 2100.4, 0), (1, 3, 2, 500, 1), (2, 1, 1, 900, 0);"))
            {
                string folder = Path.Combine(run.Desktop, "EDI", "GoodReceipt");
                // Neither the 'RS' document nor a run without -d may create a file.
                Assert.DoesNotContain("CreatedFile", run.Run("-m", "GoodReceipt", "-d", $"RS-{id}"));
                Assert.DoesNotContain("CreatedFile", run.Run("-m", "GoodReceipt"));
                Assert.Empty(Directory.GetFiles(folder));
                Assert.Empty(SupplierService.Received("GoodReceipt", $"RS-{id}"));

                string output = run.Run("-m", "GoodReceipt", "-d", $"GR-{id}");

                Assert.Contains($"PARSING DOCUMENTNUMBER: GR-{id}", output);
                string sent = File.ReadAllText(Path.Combine(folder, $"GR-{id}.xml"));
                // The total 3801 is rows 1701 and 2100.4, with the deleted 500 row left out. Month
                // and day carry no leading zero, and the arrival time is checked only for its
                // shape.
                Assert.Matches($"^<GoodsReceipt GoodsReceiptStatusType=\"Original\" GoodsReceiptAcceptance=\"Accepted\"><GoodsReceiptHeader><GoodsReceiptNumber>GR-{id}</GoodsReceiptNumber>"
                    + $"<DeliveryMessageNumber>GR-{id}</DeliveryMessageNumber><GoodsReceiptArrivalDate><Time>[0-2][0-9]:[0-5][0-9]:[0-5][0-9]</Time><Date><Year>2003</Year><Month>4</Month><Day>5</Day></Date>"
                    + "</GoodsReceiptArrivalDate></GoodsReceiptHeader><GoodsReceiptSummary><TotalQuantity QuantityType=\"NetWeight\"><Value UOM=\"Kilogram\">3801</Value></TotalQuantity></GoodsReceiptSummary></GoodsReceipt>$", sent);
                Assert.Contains($"GoodsReceipt GR-{id} received: 3801 Kilogram", File.ReadAllText(Path.Combine(folder, $"GR-{id}_response.xml")));
                Assert.Equal(sent, Assert.Single(SupplierService.Received("GoodReceipt", $"GR-{id}")));
            }
        }
    }
}
