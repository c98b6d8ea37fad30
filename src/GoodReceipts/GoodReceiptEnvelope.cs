/*
 * Builds the goods-receipt message of an inbound product transaction and posts it to the supplier
 * service as a URL-encoded form. The classes here shape an envelope (Body, GoodReceipt, strInfo
 * and strXml) and create each child in a property initialiser, so a new GoodReceipt already holds
 * an empty GoodsReceipt for Send to fill; the envelope itself is never posted. GetInfo and GetXml
 * serialise only the AuthInfo and the GoodsReceipt inside it, through XmlFragment, as the two form
 * fields. The request XML is saved before the call, and the decoded response after an OK answer
 * with a body.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ERP.Database;
using ERP.Domain;
using RestSharp;

namespace ERP.EDIMilalor.GoodReceipts
{
    [XmlRoot(ElementName="strXml")]
    public class StrXml {
        [XmlElement(ElementName="GoodsReceipt")]
        public GoodsReceipt GoodsReceipt { get; set; } = new GoodsReceipt();
    }

    [XmlRoot(ElementName="GoodReceipt")]
    public class GoodReceiptEnvelopeBody {
        [XmlElement(ElementName="strInfo")]
        public StrInfo StrInfo { get; set; } = new StrInfo();
        [XmlElement(ElementName="strXml")]
        public StrXml StrXml { get; set; } = new StrXml();
    }

    [XmlRoot(ElementName="Body")]
    public class Body {
        [XmlElement(ElementName="GoodReceipt")]
        public GoodReceiptEnvelopeBody GoodReceiptEnvelopeBody { get; set; } = new GoodReceiptEnvelopeBody();
    }

    [XmlRoot(ElementName="Envelope")]
    public class GoodReceipt {
        [XmlElement(ElementName="Body")]
        public Body Body { get; set; } = new Body();

        /// <summary>
        /// Serializes only the AuthInfo object, sent as the "strInfo" form field.
        /// </summary>
        public string GetInfo()
        {
            return XmlFragment.Serialize(Body.GoodReceiptEnvelopeBody.StrInfo.AuthInfo);
        }

        /// <summary>
        /// Serializes only the inner GoodsReceipt document, sent as the "strXml" form field.
        /// </summary>
        public string GetXml()
        {
            return XmlFragment.Serialize(Body.GoodReceiptEnvelopeBody.StrXml.GoodsReceipt);
        }

        /// <summary>
        /// Posts the goods receipt of an inbound document (its rows loaded) and saves the request
        /// and the response under Desktop\EDI\GoodReceipt. Returns null on a non-OK status, an
        /// empty body or any exception during the call or deserialization.
        /// </summary>
        public static async Task<GoodReceiptResponse> Send(ProductTransaction param)
        {
            // Only the clock time of the arrival comes from now; year, month and day come from
            // DocumentDate, so a document dated the 3rd and sent on the 5th at 14:20 reads the 3rd
            // at 14:20.
            var date = DateTime.Now;
            GoodReceipt goodReceipt = new GoodReceipt();
            GoodsReceipt goodsReceipt = goodReceipt.Body.GoodReceiptEnvelopeBody.StrXml.GoodsReceipt;
            goodsReceipt.GoodsReceiptStatusType = "Original";
            goodsReceipt.GoodsReceiptAcceptance = "Accepted";
            // The document number serves as receipt and delivery message number alike, and as the
            // base name of the files saved below.
            goodsReceipt.GoodsReceiptHeader.GoodsReceiptNumber = param.DocumentNumber;
            goodsReceipt.GoodsReceiptHeader.DeliveryMessageNumber = param.DocumentNumber;
            goodsReceipt.GoodsReceiptHeader.GoodsReceiptArrivalDate.Date.Year = param.DocumentDate.Year;
            goodsReceipt.GoodsReceiptHeader.GoodsReceiptArrivalDate.Date.Month = param.DocumentDate.Month;
            goodsReceipt.GoodsReceiptHeader.GoodsReceiptArrivalDate.Date.Day = param.DocumentDate.Day;
            goodsReceipt.GoodsReceiptHeader.GoodsReceiptArrivalDate.Time = date.ToString("HH:mm:ss");
            goodsReceipt.GoodsReceiptSummary.TotalQuantity.QuantityType = "NetWeight";
            goodsReceipt.GoodsReceiptSummary.TotalQuantity.Value.UOM = "Kilogram";
            // Net weight is the sum of MainQuantity over rows not flagged deleted, rounded to a
            // whole number: rows of 1000.4 and 250.3 give 1250.7, sent as "1251"; unloaded rows
            // leave the list empty and send "0".
            goodsReceipt.GoodsReceiptSummary.TotalQuantity.Value.Text =
                param.ProductTransactionRows.Where(x => !x.IsDeleted).Sum(x => x.MainQuantity).ToString("0");

            var strInfo = goodReceipt.GetInfo();
            var xml = goodReceipt.GetXml();
            // Plain concatenation, so the BaseAddress setting must end with '/'.
            var client = new RestClient(AppSettings.GetValue("SupplierService:BaseAddress") + "GoodsReceipt.asmx/GoodReceipt");
            // No client timeout: a server that never answers keeps Send waiting.
            var request = new RestRequest()
            {
                Timeout = System.Threading.Timeout.InfiniteTimeSpan
            };
            request.Method = Method.Post;
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            // Sent as encoded form fields of the POST body, so '<' and '&' in the XML arrive
            // intact.
            request.AddParameter("strInfo", strInfo, true);
            request.AddParameter("strXml", xml, true);
            // Desktop\EDI\GoodReceipt must exist: it is not created here.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "EDI", "GoodReceipt", param.DocumentNumber);
            // Written before the call and outside the try, so the file exists even when the post
            // fails, an earlier file of the same document number is overwritten, and a missing
            // folder throws to the caller instead of giving null.
            File.WriteAllText(path + ".xml", xml);
            Console.WriteLine("CreatedFile " + path + ".xml");
            try
            {
                var clientResponse = await client.ExecuteAsync(request);
                // Thrown only to reach the catch below, which turns it into null like any other
                // failure.
                if (clientResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Some Error Occured " + clientResponse.Content + " " + clientResponse.StatusDescription);
                }

                // An OK answer with an empty body falls through to the last return null and saves
                // no response file.
                if (!string.IsNullOrEmpty(clientResponse.Content))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(GoodReceiptResponse));
                    string content = WebUtility.HtmlDecode(clientResponse.Content);
                    File.WriteAllText(path + "_response.xml", content);
                    Console.WriteLine("CreatedFile " + path + "_response.xml");
                    using (StringReader reader = new StringReader(content))
                    {
                        // A body that does not match GoodReceiptResponse makes Deserialize throw,
                        // which also gives null, after the response file is written.
                        return (GoodReceiptResponse)ser.Deserialize(reader);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }
    }
}
