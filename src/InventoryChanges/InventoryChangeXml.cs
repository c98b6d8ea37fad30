/*
 * Builds an inventory-change XML message for one product transaction and posts it to a web service
 * as a form request. Send reloads the transaction from the ERP database and turns each qualifying
 * pallet into a numbered line item. A pallet qualifies when its row and the pallet entry are not
 * deleted, its product is linked to a fixed supplier id, and _getPallet finds it. Send then fills
 * fixed header and summary values and returns a SKIPPED response when no line was added. Otherwise
 * GetInfo and GetXml serialize the authentication block and the inner InventoryChange document
 * into the strInfo and strXml fields. Copies of the request and reply XML are written under the
 * desktop, and the HTML-decoded reply is deserialized into InventoryChangeResponse.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using ERP.Database;
using ERP.Domain;
using ERP.DomainModel.Common.Sale;
using RestSharp;

namespace ERP.EDIMilalor.InventoryChanges
{
    /// <summary>
    /// Send fills this with the pallet's net weight, setting QuantityType and a Value child whose
    /// UOM attribute is the unit and whose text is the whole-number amount.
    /// </summary>
    [XmlRoot(ElementName="Quantity")]
	public class Quantity {
		[XmlAttribute(AttributeName="QuantityType")]
		public string QuantityType { get; set; }
		[XmlText]
		public string Text { get; set; }
		[XmlElement(ElementName="Value")]
		public Value Value { get; set; } = new Value();
    }
	/// <summary>
	/// Identifier carries the barcode text built from the pallet's external reference and Quantity
	/// the weight; attributes left null are not written by XmlSerializer.
	/// </summary>
	[XmlRoot(ElementName="ProductReference")]
	public class ProductReference {
		[XmlAttribute(AttributeName="ProductReferenceType")]
		public string ProductReferenceType { get; set; }
		[XmlAttribute(AttributeName="AssignedBy")]
		public string AssignedBy { get; set; }
		[XmlText]
		public string Text { get; set; }
		[XmlElement(ElementName="Identifier")]
		public Identifier Identifier { get; set; } = new Identifier();
		[XmlElement(ElementName="Quantity")]
		public Quantity Quantity { get; set; } = new Quantity();
    }
    [XmlRoot(ElementName="Product")]
	public class Product {
		[XmlElement(ElementName="ProductIdentifier")]
		public ProductIdentifier ProductIdentifier { get; set; } = new ProductIdentifier();
		[XmlElement(ElementName="ProductReference")]
		public ProductReference ProductReference { get; set; } =  new ProductReference();
    }
    /// <summary>
    /// Send takes the line number from a counter that starts at 1 and advances only when an item is
    /// actually added, so numbers stay consecutive even when pallets are skipped.
    /// </summary>
    [XmlRoot(ElementName="InventoryChangeLineItem")]
	public class InventoryChangeLineItem {
		[XmlElement(ElementName="InventoryChangeLineItemNumber")]
		public int InventoryChangeLineItemNumber { get; set; }
		[XmlElement(ElementName="InventoryChangeReference")]
		public InventoryChangeReference InventoryChangeReference { get; set; } = new InventoryChangeReference();
		[XmlElement(ElementName="Product")]
		public Product Product { get; set; } = new Product();
    }
    /// <summary>
    /// Send sets every measuring attribute to a fixed value and puts the number of line items, not
    /// a weight, into Value.
    /// </summary>
    [XmlRoot(ElementName="TotalQuantity")]
	public class TotalQuantity {
		[XmlAttribute(AttributeName="QuantityType")]
		public string QuantityType { get; set; }
		[XmlAttribute(AttributeName="QuantityTypeContext")]
		public string QuantityTypeContext { get; set; }
		[XmlAttribute(AttributeName="AdjustmentType")]
		public string AdjustmentType { get; set; }
		[XmlAttribute(AttributeName="MeasuringMethodType")]
		public string MeasuringMethodType { get; set; }
		[XmlAttribute(AttributeName="MeasuringAgency")]
		public string MeasuringAgency { get; set; }
		[XmlAttribute(AttributeName="MeasuringMethod")]
		public string MeasuringMethod { get; set; }
		[XmlText]
		public string Text { get; set; }
		[XmlElement(ElementName="Value")]
		public Value Value { get; set; } = new Value();
    }
    [XmlRoot(ElementName="InventoryChangeSummary")]
	public class InventoryChangeSummary {
		[XmlElement(ElementName="TotalQuantity")]
		public TotalQuantity TotalQuantity { get; set; } = new TotalQuantity();
    }
    [XmlRoot(ElementName="InventoryChange")]
	public class InventoryChangeXml {
		[XmlElement(ElementName="InventoryChangeHeader")]
		public InventoryChangeHeader InventoryChangeHeader { get; set; } = new InventoryChangeHeader();
		/// <summary>
		/// Because the list carries XmlElement rather than XmlArray, each item is written as a
		/// repeated InventoryChangeLineItem element directly under the root, with no wrapping
		/// element; an empty list writes nothing.
		/// </summary>
		[XmlElement(ElementName="InventoryChangeLineItem")]
		public List<InventoryChangeLineItem> InventoryChangeLineItem { get; set; } = new List<InventoryChangeLineItem>();
		[XmlElement(ElementName="InventoryChangeSummary")]
		public InventoryChangeSummary InventoryChangeSummary { get; set; } = new InventoryChangeSummary();
		[XmlAttribute(AttributeName="xsi")]
		public string Xsi { get; set; }
		[XmlAttribute(AttributeName="xsd")]
		public string Xsd { get; set; }
		[XmlAttribute(AttributeName="InventoryChangeType")]
		public string InventoryChangeType { get; set; }
		[XmlText]
		public string Text { get; set; }
    }
    [XmlRoot(ElementName="strXml")]
	public class StrXml {
		[XmlElement(ElementName="InventoryChange")]
		public InventoryChangeXml InventoryChangeXml { get; set; } = new InventoryChangeXml();
		[XmlAttribute(AttributeName="type")]
		public string Type { get; set; }
		[XmlText]
		public string Text { get; set; }
    }
    /// <summary>
    /// Shares the InventoryChange root name with InventoryChangeXml; the two never clash because
    /// GetInfo and GetXml serialize only the objects nested inside this class, never the class
    /// itself.
    /// </summary>
    [XmlRoot(ElementName="InventoryChange")]
	public class InventoryChangeEnvelopeBody {
		[XmlElement(ElementName="strInfo")]
		public StrInfo StrInfo { get; set; } = new StrInfo();
		[XmlElement(ElementName="strXml")]
		public StrXml StrXml { get; set; } = new StrXml();
    }
    [XmlRoot(ElementName="Body")]
	public class Body {
		[XmlElement(ElementName="InventoryChange")]
		public InventoryChangeEnvelopeBody InventoryChangeEnvelopeBody { get; set; } = new InventoryChangeEnvelopeBody();
		[XmlAttribute(AttributeName="encodingStyle")]
		public string EncodingStyle { get; set; }
		[XmlText]
		public string Text { get; set; }
    }
    /// <summary>
    /// Send uses the envelope only as a holder for the nested objects; the namespace-prefix
    /// attributes stay null and the envelope itself is never serialized by Send.
    /// </summary>
    [XmlRoot(ElementName="Envelope")]
	public class InventoryChange {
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
		/// Serializes only the AuthInfo object reached through the body's StrInfo, not StrInfo
		/// itself, so the result begins at the AuthInfo element and any StrInfo Type or Text is
		/// ignored.
		/// </summary>
		public string GetInfo()
        {
            var xmlSerializer = new XmlSerializer(Body.InventoryChangeEnvelopeBody.StrInfo.AuthInfo.GetType());
            // A namespace list holding one empty XmlQualifiedName stops XmlSerializer from adding
            // its default xsi and xsd declarations to the root element.
            var xmlNamespaces = new XmlSerializerNamespaces(new[] { new XmlQualifiedName() });
            // With no indentation and no XML declaration, the output is a single-line fragment
            // that can be sent as a form value.
            var settings = new XmlWriterSettings
            {
                Indent = false,
                OmitXmlDeclaration = true
            };

            using (var stringWriter = new StringWriter())
            {
                // The XmlWriter has to be disposed before the StringWriter is read, because
                // disposing flushes it; reading it any earlier could give truncated text.
                using (var xmlWriter = XmlWriter.Create(stringWriter,settings))
                {
                    xmlSerializer.Serialize(xmlWriter, Body.InventoryChangeEnvelopeBody.StrInfo.AuthInfo, xmlNamespaces);
                }
                return stringWriter.ToString();
            }
        }
        /// <summary>
        /// Serializes only the inner InventoryChange document, which is sent as the "strXml" form
        /// field. The SOAP envelope around it is never written out. It uses the same namespace and
        /// writer settings as GetInfo.
        /// </summary>
        public string GetXml()
        {
            // Unlike GetInfo, a serialization failure here is swallowed and gives an empty string,
            // and Send would then post an empty strXml field.
            try
            {
                var xmlSerializer = new XmlSerializer(Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.GetType());
                var xmlNamespaces = new XmlSerializerNamespaces(new[] { new XmlQualifiedName() });
                var settings = new XmlWriterSettings
                {
                    Indent = false,
                    OmitXmlDeclaration = true
                };

                using (var stringWriter = new StringWriter())
                {
                    using (var xmlWriter = XmlWriter.Create(stringWriter, settings))
                    {
                        xmlSerializer.Serialize(xmlWriter, Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml,
                            xmlNamespaces);
                    }

                    return stringWriter.ToString();
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Only the Id and DocumentNumber of the parameter are read. A normal return is the
        /// deserialized reply; a SKIPPED response means no line qualified. Null means a non-OK
        /// status, an empty body, a failed parse or a failed response-file write. A failure to
        /// write the request file is thrown to the caller.
        /// </summary>
        public static async Task<InventoryChangeResponse> Send(ProductTransaction param)
        {
            // One local-clock reading feeds the issued date, the time and the message number. The
            // number uses the 14-digit yyyyMMddHHmmss form, so two sends within the same second
            // get the same number.
            var date = DateTime.Now;
            InventoryChange inventoryChange = new InventoryChange();
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeType =
                "OwnerShipTransfer";
            
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader.InventoryChangeIssuedDate.Date.Year
                = date.Year;
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader.InventoryChangeIssuedDate.Date.Month
                = date.Month;
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader.InventoryChangeIssuedDate.Date.Day
                = date.Day;
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader
                .InventoryChangeIssuedDate.Time = date.ToString("HH:mm:ss");
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader
                .InventoryChangeNumber = date.ToString("yyyyMMddHHmmss");
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader.InventoryChangeReason.InventoryChangeReasonCode
                .Agency = "Supplier";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader.InventoryChangeReason.InventoryChangeReasonCode
                .Text = "IC001";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader.InventoryChangeReason.ReasonDescription =
                "Consumo";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader.LocationParty.PartyType = "VMIWareHouse";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader.LocationParty.LocationCode = "10702";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader.LocationParty.LogisticsRole = "WareHouse";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader.InventoryChangeReference.InventoryChangeReferenceType =
                "AccountNumber";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader.InventoryChangeReference.AssignedBy = "LocationParty";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeHeader.InventoryChangeReference.Text =
                "Free_Reference";
            
            // The context is open only while line items are built; the helper queries run on this
            // same context.
            using (var context = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString) )
            {
                // The transaction is reloaded by Id with its rows and their pallets eagerly
                // included, instead of trusting whatever collections the parameter carries.
                var productTransaction = context.ProductTransactions.Include("ProductTransactionRows.ProductTransactionRowPallets").FirstOrDefault(x =>x.Id == param.Id);
                // Next line-item number. It starts at 1 and is raised only after an item is added.
                var cnt = 1;
                // ToList materializes the filtered rows before the nested per-row queries run on
                // the same context.
                foreach (var productTransactionRow in productTransaction.ProductTransactionRows.Where(x=>x.IsDeleted == false).ToList())
                {
                    // Rows whose product has no live reference to the fixed supplier id add no
                    // line items at all.
                    if (_isSaicaProduct(productTransactionRow.ProductId, context))
                    {
                        foreach (var productTransactionRowPallet in productTransactionRow.ProductTransactionRowPallets.Where(x=>x.IsDeleted == false).ToList())
                        {
                            var item = new InventoryChangeLineItem();
                            // _getPallet may return the pallet itself or its father pallet. When
                            // neither matches it returns null, the entry is skipped and no number
                            // is used.
                            var pallet = _getPallet(productTransactionRowPallet.PalletId, context);
                            if (pallet != null)
                            {
                                item.InventoryChangeLineItemNumber = cnt;
                                item.InventoryChangeReference.InventoryChangeReferenceType = "DeliveryNoteReference";
                                item.InventoryChangeReference.AssignedBy = "LocationParty";
                                item.InventoryChangeReference.Text = "VMI";
                                item.Product.ProductIdentifier.Agency = "Supplier";
                                item.Product.ProductIdentifier.ProductIdentifierType = "SKUCode";
                                // The SKU comes from an additional-field value and may be null;
                                // that null check later decides whether the item is kept.
                                item.Product.ProductIdentifier.Text =
                                    _getPalletSkuCode(pallet.Id, context);
                                item.Product.ProductReference.ProductReferenceType = "Reel";
                                item.Product.ProductReference.AssignedBy = "Supplier";
                                item.Product.ProductReference.Identifier.IdentifierCodeType = "Supplier";
                                item.Product.ProductReference.Identifier.IdentifierType = "Barcode";
                                // The last four characters of ExternalReference are dropped when
                                // it is longer than four, so "ABC1234567" becomes "ABC123". An
                                // empty reference, or one with four or fewer characters, gives an
                                // empty identifier.
                                if (pallet != null && !string.IsNullOrEmpty(pallet.ExternalReference) &&
                                    pallet.ExternalReference.Length > 4)
                                item.Product.ProductReference.Identifier.Text =
                                    pallet.ExternalReference.Remove(pallet.ExternalReference.Length - 4,4);
                                else
                                {
                                    item.Product.ProductReference.Identifier.Text =
                                        string.Empty;
                                }
                                item.Product.ProductReference.Quantity.QuantityType = "NetWeight";
                                item.Product.ProductReference.Quantity.Value.UOM = "Kilogram";
                                // The absolute value is formatted with "0", which rounds to a
                                // whole number, so -512.6 is written as "513".
                                item.Product.ProductReference.Quantity.Value.Text =
                                    Math.Abs(pallet.Quantity).ToString("0");

                                // Only a null SKU drops the item; an empty string still passes.
                                // Because cnt moves only here, dropped pallets leave no gap in the
                                // numbering.
                                if (item.Product.ProductIdentifier.Text != null)
                                {
                                    inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml
                                        .InventoryChangeLineItem
                                        .Add(item);
                                    cnt++;
                                }
                            }
                        }
                    }
                }
            }

            // The summary is filled before the empty check and is not used when the message is
            // skipped.
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeSummary.TotalQuantity.QuantityType = "ActualVolume";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeSummary.TotalQuantity.QuantityTypeContext = "AgreedToClaimValue";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeSummary.TotalQuantity.AdjustmentType = "Advances";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeSummary.TotalQuantity.MeasuringMethodType = "Automatic";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeSummary.TotalQuantity.MeasuringAgency = "ASTM";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeSummary.TotalQuantity.MeasuringMethod = "MeasuringMethod1";
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeSummary.TotalQuantity.Value.UOM = "Reel";
            // The total is the count of line items, so three added pallets give "3" with unit
            // Reel.
            inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeSummary.TotalQuantity.Value.Text =
                inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeLineItem.Count.ToString();

            // No qualifying line means no network call and no files are written.
            if (!inventoryChange.Body.InventoryChangeEnvelopeBody.StrXml.InventoryChangeXml.InventoryChangeLineItem.Any())
            {
                return new InventoryChangeResponse()
                {
                    Response = "SKIPPED"
                };
            }
            // Both serializations read the object built above, so they must run after every field
            // has been set.
            var strInfo = inventoryChange.GetInfo();

            var xml = inventoryChange.GetXml();
            // The endpoint is the configured base address joined by plain concatenation, so the
            // configured value needs its own trailing separator.
            var client = new RestClient(AppSettings.GetValue("SupplierService:BaseAddress") + "Inventory.asmx/InventoryChange");
            // With an infinite timeout, the await below waits until the server answers or the
            // connection fails.
            var request = new RestRequest()
            {
                Timeout = System.Threading.Timeout.InfiniteTimeSpan
            };
            request.Method = Method.Post;
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            // Both XML strings go as url-encoded form fields; the true argument asks RestSharp to
            // encode the values so the markup survives the form body.
            request.AddParameter("strInfo", strInfo, true);
            request.AddParameter("strXml", xml, true);
            // This write is outside the try, so a missing Desktop\EDI\InventoryChange folder
            // throws to the caller, because File.WriteAllText does not create directories.
            File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "EDI", "InventoryChange",param.DocumentNumber + ".xml"), xml);
            Console.WriteLine("CreatedFile " + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "EDI", "InventoryChange", param.DocumentNumber + ".xml"));
            try
            {
                // Everything inside this try, including the exception raised below for a non-OK
                // status, is caught and turned into null, so callers cannot tell an HTTP error
                // from a parse failure.
                var clientResponse = await client.ExecuteAsync(request);
                if (clientResponse.StatusCode != HttpStatusCode.OK)
                {

                    throw new System.Exception("Some Error Occured "+ clientResponse.Content + " " + clientResponse.StatusDescription);
                }

                // An OK status with an empty body skips parsing and reaches the final null return.
                if (!string.IsNullOrEmpty(clientResponse.Content))
                {
                    
                    XmlSerializer ser = new XmlSerializer(typeof(InventoryChangeResponse));
                    // HTML-decoding turns escaped markup such as &lt; back into &lt;'s literal
                    // character before deserialization, so the serializer sees real elements.
                    using (StringReader reader = new StringReader(WebUtility.HtmlDecode(clientResponse.Content)))
                    {
                        // The decoded reply is saved beside the request as
                        // DocumentNumber_response.xml; a failure here is caught and gives null.
                        File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "EDI", "InventoryChange",param.DocumentNumber + "_response.xml"), WebUtility.HtmlDecode(clientResponse.Content));
                        Console.WriteLine("CreatedFile " + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "EDI", "InventoryChange", param.DocumentNumber + "_response.xml"));
                        return (InventoryChangeResponse)ser.Deserialize(reader);
                    }
                }
            }
            catch (System.Exception)
            {
                return null;
            }

            return null;
           
        }

        /// <summary>
        /// A product qualifies when any non-deleted ProductSupplierReference links it to supplier
        /// id 597.
        /// </summary>
        private static bool _isSaicaProduct(int productId, ErpDatabaseContainer dbContext)
        {
            return dbContext.ProductSupplierReferences.Where(x =>
                x.ProductId == productId && x.SupplierId == 597 && !x.IsDeleted).Any();
        }
        private static string _getPalletSkuCode(int palletId, ErpDatabaseContainer dbContext)
        {
            // Gives the first non-deleted PaperSKU value recorded for the pallet, or null when
            // there is none. With no ordering, which value wins among several matches is not
            // fixed.
            return  dbContext.AdditionalFields.Where(x => x.RecordId == palletId && x.AdditionalFieldDefinitionId == (int) AdditionalFieldDefinitions.PaperSKU && !x.IsDeleted)
                .Select(x=>x.Value).FirstOrDefault();
        }
        private static Pallet _getPallet(int palletId, ErpDatabaseContainer dbContext)
        {
            // A pallet is accepted directly only when it is live and its inbound transaction has
            // type code "M1".
            var pallet = dbContext.Pallets.Where(x => x.Id == palletId  && !x.IsDeleted && x.InboundProductTransactionRow.ProductTransaction.TransactionType.Code == "M1" ).FirstOrDefault();
            if (pallet == null)
            {
                // Fallback: the child pallet is looked up without the M1 condition. A child
                // without a father, or a missing child, falls through to return null.
                var childPallet = dbContext.Pallets.Where(x => x.Id == palletId && !x.IsDeleted).FirstOrDefault();
                if (childPallet != null && childPallet.FatherPalletId.HasValue)
                {
                    // The father is returned only if it is live, M1-inbound, and shares the
                    // child's outbound row; otherwise the result is null.
                    return dbContext.Pallets.Where(x => x.Id == childPallet.FatherPalletId
                                                        && !x.IsDeleted && x.InboundProductTransactionRow.ProductTransaction.TransactionType.Code == "M1" && x.OutboundProductTransactionRowId == childPallet.OutboundProductTransactionRowId).FirstOrDefault();
                }
            }

            return pallet;
        }
	}
}
