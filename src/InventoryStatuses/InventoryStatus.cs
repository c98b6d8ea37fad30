/*
 * Builds a daily inventory status message from the pallets in stock at the end of yesterday, then
 * form-posts it to the supplier service. Send drives the flow. It loads pallets through
 * _getPallets and groups them by product into numbered line items, with one reel reference per
 * pallet. It then fills the summary from those lists and calls GetInfo and GetXml to turn the
 * credentials and the body into two separate XML fragments. The body fragment is saved under
 * Desktop\EDI\InventoryStatus before posting. A 200 reply with content is HTML-decoded, saved
 * beside it and deserialized. Every other outcome returns null.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using ERP.Database;
using ERP.DomainModel.Common.Sale;
using RestSharp;
using LinqKit;

namespace ERP.EDIMilalor.InventoryStatuses
{
	/// <summary>
	/// Serialized as a SOAP-style "Envelope" root; only the nested AuthInfo and inventory body are
	/// ever serialized, separately, by GetInfo and GetXml.
	/// </summary>
	[XmlRoot(ElementName="Envelope")]
	public class InventoryStatus
	{
		[XmlElement(ElementName="Body")]
		public Body Body { get; set; } = new Body();
		[XmlAttribute(AttributeName="xsi")]
		public string Xsi { get; set; }
		[XmlAttribute(AttributeName="xsd")]
		public string Xsd { get; set; }
		[XmlAttribute(AttributeName="soapenc")]
		public string Soapenc { get; set; }
		[XmlAttribute(AttributeName="tns")]
		public string Tns { get; set; }
		[XmlAttribute(AttributeName="types")]
		public string Types { get; set; }
		[XmlAttribute(AttributeName="soap")]
		public string Soap { get; set; }
		[XmlText]
		public string Text { get; set; }

		/// <summary>
		/// Serializes only the AuthInfo object. The empty namespace mapping suppresses the
		/// xmlns:xsi and xmlns:xsd declarations, and OmitXmlDeclaration drops the &lt;?xml?&gt;
		/// header. The result is a bare single-line fragment whose root is AuthInfo.
		/// </summary>
		public string GetInfo()
		{
			// The serializer is built from the runtime type, so the root element name comes from
			// that type's XmlRoot attribute.
			var xmlserializer = new XmlSerializer(Body.InventoryStatusEnvelopeBody.StrInfo.AuthInfo.GetType());
			var ns = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = false;
			settings.OmitXmlDeclaration = true;

			// The StringWriter is read only after the using block has disposed the XmlWriter,
			// which flushes it; reading inside the block could return truncated text.
			var stringWriter = new StringWriter();
			using (var writer = XmlWriter.Create(stringWriter, settings))
			{
				xmlserializer.Serialize(writer, Body.InventoryStatusEnvelopeBody.StrInfo.AuthInfo, ns);
			}

			return stringWriter.ToString();
		}

		/// <summary>
		/// Same shape as GetInfo but for the inventory body; any serialization failure is swallowed
		/// and yields an empty string, which is then posted as strXml.
		/// </summary>
		public string GetXml()
		{
			try
			{
				// InventoryStatusBody carries XmlRoot "InventoryStatus", so the fragment starts
				// with an InventoryStatus element rather than the class name.
				var xmlserializer = new XmlSerializer(Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.GetType());
				var ns = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });

				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = false;
				settings.OmitXmlDeclaration = true;

				var stringWriter = new StringWriter();
				using (var writer = XmlWriter.Create(stringWriter, settings))
				{
					xmlserializer.Serialize(writer, Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody, ns);
				}

				return stringWriter.ToString();

			}
			catch (Exception)
			{
				return string.Empty;
			}

		}

		public static async Task<InventoryStatusResponse> Send()
		{
			// Every nested object and list is created by property initializers, so the long
			// property chains below can be assigned without null checks.
			var invStatusMsg = new InventoryStatus();
			// A single captured timestamp keeps the issued date, time, status number and reference
			// text consistent with each other.
			var now = DateTime.Now;
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
			{
				invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusHeader.InventoryStatusIssuedDate.Date.Year = now.Year;
				invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusHeader.InventoryStatusIssuedDate.Date.Month = now.Month;
				invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusHeader.InventoryStatusIssuedDate.Date.Day = now.Day;
				invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusHeader.InventoryStatusIssuedDate.Time = now.ToString("HH:mm:ss");
				// The yyyyMMddHHmmss format yields a 14-digit number that changes every second, so
				// two runs in the same second share a number.
				invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusHeader.InventoryStatusNumber = now.ToString("yyyyMMddHHmmss");
				invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusHeader.LocationParty.PartyType = "VMIWareHouse";
				invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusHeader.LocationParty.LocationCode = "10702";
				invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusHeader.LocationParty.LogisticsRole = "WareHouse";
				invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusHeader.InventoryStatusReference.InventoryStatusReferenceType = "AccountNumber";
				invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusHeader.InventoryStatusReference.AssignedBy = "LocationParty";
				// The reference text is the location code followed directly by the same 14-digit
				// stamp used as the status number.
				invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusHeader.InventoryStatusReference.Text = ("10702" + now.ToString("yyyyMMddHHmmss"));
				// Numbering starts at 1 and advances only when a line item is actually added, so
				// numbers stay contiguous.
				var lineItemNumber = 1;
				// Grouping runs in memory on the list returned by _getPallets; each group's Key is
				// the ProductId and yields one line item.
				foreach (var pallets in _getPallets(dbContext).GroupBy(x => x.ProductId).ToList())
				{
					if(_isProductVMI(pallets.Key,dbContext))
					{
						var lineItem = new InventoryStatusLineItem();
						lineItem.InventoryStatusLineItemNumber = lineItemNumber;
						lineItem.Product.ProductIdentifier.Agency = "Supplier";
						lineItem.Product.ProductIdentifier.ProductIdentifierType = "SKUCode";
						// The SKU is looked up from the group's first pallet only, so every reel
						// of the product shares that identifier; it is null when that pallet has
						// no PaperSKU field.
						lineItem.Product.ProductIdentifier.Text = _getPalletSkuCode(pallets.First().Id, dbContext);
						foreach (var pallet in pallets.ToList())
						{
							var reference = new ProductReference();

							reference.ProductReferenceType = "Reel";
							reference.AssignedBy = "Supplier";
							reference.Identifier.IdentifierCodeType = "Supplier";
							reference.Identifier.IdentifierType = "Barcode";
							// The barcode drops the last four characters of ExternalReference; for
							// example, "ABCDEFGH12" becomes "ABCDEF". A null, empty or
							// four-character-or-shorter value gives an empty barcode.
							if (pallet != null && !string.IsNullOrEmpty(pallet.ExternalReference) && pallet.ExternalReference.Length > 4)
							{
								reference.Identifier.Text = pallet.ExternalReference.Remove(pallet.ExternalReference.Length - 4, 4);
							}
							else
							{
								reference.Identifier.Text = string.Empty;
							}

							reference.Quantity.QuantityType = "NetWeight";
							reference.Quantity.Value.UOM = "Kilogram";
							// "F0" prints no decimals; a fractional weight such as 1234.6 would be
							// written as "1235".
							reference.Quantity.Value.Text = pallet.Quantity.ToString("F0");

							lineItem.Product.ProductReference.Add(reference);
						}
						// The line quantity is the number of reel references just added; for
						// example, a product with three pallets gives "3" reels.
						lineItem.Quantity.Value.UOM = "reels";
						lineItem.Quantity.Value.Text = lineItem.Product.ProductReference.Count.ToString();
						invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusLineItem.Add(lineItem);
						lineItemNumber++;
					}
				}
			}
			// The totals are derived after the loop from the built lists; for example, two
			// products with 3 and 2 pallets give 2 line items and a total of "5" reels.
			invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusSummary.TotalNumberOfLineItems = invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusLineItem.Count;
			invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusSummary.TotalQuantity.Value.UOM = "reels";
			invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusSummary.TotalQuantity.Value.Text = invStatusMsg.Body.InventoryStatusEnvelopeBody.StrXml.InventoryStatusBody.InventoryStatusLineItem.Sum(x => x.Product.ProductReference.Count).ToString();

			var strInfo = invStatusMsg.GetInfo();
			var strXml = invStatusMsg.GetXml();
			// The endpoint is joined by plain string concatenation, so the BaseAddress setting
			// must end with a path separator.
			var client = new RestClient(Domain.AppSettings.GetValue("SupplierService:BaseAddress") + "Inventory.asmx/InventoryStatus");
			var request = new RestRequest();
			// With an infinite timeout, the await below waits as long as the service takes to
			// answer.
			request.Timeout = Timeout.InfiniteTimeSpan;
			request.Method = Method.Post;
			request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
			// With the form content type on a POST, the two fragments travel as url-encoded form
			// fields named strInfo and strXml.
			request.AddParameter("strInfo", strInfo, true);
			request.AddParameter("strXml", strXml, true);
			// The "HH" format is a 24-hour clock, so morning and evening runs at the same clock time
			// get different file names.
			var dateTime = DateTime.Now.ToString("ddMMyyyyHHmmss");
			// WriteAllText does not create folders, so Desktop\EDI\InventoryStatus is created first
			// when it is missing.
			Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "EDI", "InventoryStatus"));
			// The file name uses a second DateTime.Now reading, so it can differ by a second from
			// the status number built earlier.
			File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "EDI", "InventoryStatus", dateTime + ".xml"), strXml);
			Console.WriteLine("CreatedFile " + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "EDI", "InventoryStatus", dateTime + ".xml"));
			try
			{
				// Any exception in this block, including the non-OK exception thrown below and
				// deserialization errors, is caught and turned into a null result.
				var response = await client.ExecuteAsync(request);
				if (response.StatusCode != HttpStatusCode.OK)
				{
					throw new Exception("Some Error Occured "+response.Content+" "+response.StatusDescription);
				}
				if (!string.IsNullOrEmpty(response.Content))
				{
					var serializer = new XmlSerializer(typeof(InventoryStatusResponse));
					// The reply is HTML-decoded before parsing, so entity-escaped markup such as
					// &lt; becomes real XML tags; the saved response file holds the same decoded
					// text.
					using (TextReader reader = new StringReader(WebUtility.HtmlDecode(response.Content)))
					{

						File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "EDI", "InventoryStatus", dateTime + "_response.xml"), WebUtility.HtmlDecode(response.Content));
						Console.WriteLine("CreatedFile " + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "EDI", "InventoryStatus", dateTime + "_response.xml"));
						return (InventoryStatusResponse)serializer.Deserialize(reader);
					}

				}
			}
			catch (Exception)
			{
				return null;
			}

			// This is reached when the status is 200 but the content is empty.
			return null;
		}

		/// <summary>
		/// Returns pallets in stock at the end of yesterday. A pallet qualifies only when it is not
		/// deleted and its inbound document is dated yesterday or earlier. It also must not have
		/// left yet, or must have left after yesterday, and its inbound row must not be suspended.
		/// Its product must sit in a non-deleted paper type range and have a supplier reference for
		/// supplier id 597, and its inbound transaction type code must be M1. For example, a pallet
		/// received two days ago and shipped out today is included; one shipped out yesterday is
		/// not.
		/// </summary>
		private static List<Pallet> _getPallets(ErpDatabaseContainer dbContext)
		{
			// DateTime.Today is midnight, and TruncateTime strips the time on the database side,
			// so the comparisons below are by date only.
			var yesterday = DateTime.Today.AddDays(-1);
			Expression<Func<Pallet, bool>> isPaperProduct = x => dbContext.PaperTypeProductRanges.Any(y => !y.IsDeleted && !y.PaperType.IsDeleted && y.ProductId == x.ProductId);

			Expression<Func<Pallet, bool>> hasSupplierReference = x => dbContext.ProductSupplierReferences.Any(z => z.ProductId == x.ProductId && z.SupplierId == 597 && !z.IsDeleted);

			Expression<Func<Pallet, bool>> isInboundM1 = x => x.InboundProductTransactionRow.ProductTransaction.TransactionType.Code == "M1";
			// PredicateBuilder.And chains the four predicates into one expression passed to Where;
			// Include eager-loads Product for each returned pallet.
			return dbContext.Pallets.Where(PredicateBuilder.And(PredicateBuilder.And(PredicateBuilder.And(isPaperProduct, (x => !x.IsDeleted && (x.OutboundProductTransactionRowId == null || DbFunctions.TruncateTime(x.OutboundProductTransactionRow.ProductTransaction.DocumentDate) > DbFunctions.TruncateTime(yesterday)) && DbFunctions.TruncateTime(x.InboundProductTransactionRow.ProductTransaction.DocumentDate) <= DbFunctions.TruncateTime(yesterday) && !x.InboundProductTransactionRow.IsSuspended)), hasSupplierReference), isInboundM1)).Include("Product").ToList();
		}

		/// <summary>
		/// Returns the value of the PaperSKU additional field recorded against the pallet id, or
		/// null when there is none.
		/// </summary>
		private static string _getPalletSkuCode(int palletId, ErpDatabaseContainer dbContext)
		{
			// RecordId is compared with the pallet id, so the PaperSKU value must be stored
			// against the pallet record; the first match wins when there are several.
			return dbContext.AdditionalFields.Where(x => x.RecordId == palletId && x.AdditionalFieldDefinitionId == (int)AdditionalFieldDefinitions.PaperSKU && !x.IsDeleted).Select(x => x.Value).FirstOrDefault();
		}

		private static bool _isProductVMI(int productId, ErpDatabaseContainer dbContext)
		{
			return true;
		}
	}
}
