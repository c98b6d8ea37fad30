/*
 * Holds the XML serialization classes for the inventory status message. Each class maps to one
 * element: XmlElement properties become child elements in declaration order, XmlAttribute
 * properties become attributes, and XmlText properties become element text. Nested objects and
 * lists are created by initializers, so Send can set deep properties right after construction. The
 * classes form two trees under the envelope: StrInfo→AuthInfo holds the login data, and
 * StrXml→InventoryStatusBody holds the header, line items and summary. GetInfo and GetXml
 * serialize AuthInfo and InventoryStatusBody as separate roots.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ERP.EDIMilalor.InventoryStatuses
{
    /// <summary>
    /// Its int properties are always written, even at 0, while null strings are omitted. The
    /// initializer values are emitted as child elements in the order declared.
    /// </summary>
    [XmlRoot(ElementName = "AuthInfo")]
    public class AuthInfo
    {
        [XmlElement(ElementName = "Adm")]
        public int Adm { get; set; }
        [XmlElement(ElementName = "Login")]
        public string Login { get; set; } = "INTEGRATION_USER";
        [XmlElement(ElementName = "Password")]
        public string Password { get; set; } = "YOUR_PASSWORD";
        [XmlElement(ElementName = "InOutCompanyCode")]
        public int InOutCompanyCode { get; set; } = 100;
        [XmlElement(ElementName = "CustomerCode")]
        public int CustomerCode { get; set; } = 10702;
        [XmlElement(ElementName = "Saicanet")]
        public int Saicanet { get; set; } = 1;
    }

    /// <summary>
    /// Only its AuthInfo is serialized by the shown code; the wrapper itself is not written out.
    /// </summary>
    [XmlRoot(ElementName = "strInfo")]
    public class StrInfo
    {
        [XmlElement(ElementName = "AuthInfo")]
        public AuthInfo AuthInfo { get; set; } = new AuthInfo();
        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// Each part is written as a separate unpadded integer; for example, month 3 becomes
    /// &lt;Month&gt;3&lt;/Month&gt;, not 03.
    /// </summary>
    [XmlRoot(ElementName = "Date")]
    public class Date
    {
        [XmlElement(ElementName = "Year")]
        public int Year { get; set; }
        [XmlElement(ElementName = "Month")]
        public int Month { get; set; }
        [XmlElement(ElementName = "Day")]
        public int Day { get; set; }
    }

    /// <summary>
    /// Time holds the preformatted HH:mm:ss text set by Send. It is emitted before Date because of
    /// declaration order.
    /// </summary>
    [XmlRoot(ElementName = "InventoryStatusIssuedDate")]
    public class InventoryStatusIssuedDate
    {
        [XmlElement(ElementName = "Time")]
        public string Time { get; set; }
        [XmlElement(ElementName = "Date")]
        public Date Date { get; set; } = new Date();
    }

    /// <summary>
    /// All three values are attributes, so the element has no content.
    /// </summary>
    [XmlRoot(ElementName = "LocationParty")]
    public class LocationParty
    {
        [XmlAttribute(AttributeName = "PartyType")]
        public string PartyType { get; set; }
        [XmlAttribute(AttributeName = "LocationCode")]
        public string LocationCode { get; set; }
        [XmlAttribute(AttributeName = "LogisticsRole")]
        public string LogisticsRole { get; set; }
    }

    [XmlRoot(ElementName = "InventoryStatusReference")]
    public class InventoryStatusReference
    {
        [XmlAttribute(AttributeName = "InventoryStatusReferenceType")]
        public string InventoryStatusReferenceType { get; set; }
        [XmlAttribute(AttributeName = "AssignedBy")]
        public string AssignedBy { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// The children are emitted in the order number, issued date, location party and reference.
    /// </summary>
    [XmlRoot(ElementName = "InventoryStatusHeader")]
    public class InventoryStatusHeader
    {
        [XmlElement(ElementName = "InventoryStatusNumber")]
        public string InventoryStatusNumber { get; set; }
        [XmlElement(ElementName = "InventoryStatusIssuedDate")]
        public InventoryStatusIssuedDate InventoryStatusIssuedDate { get; set; } = new InventoryStatusIssuedDate();
        [XmlElement(ElementName = "LocationParty")]
        public LocationParty LocationParty { get; set; } = new LocationParty();
        [XmlElement(ElementName = "InventoryStatusReference")]
        public InventoryStatusReference InventoryStatusReference { get; set; } = new InventoryStatusReference();
    }

    /// <summary>
    /// Text carries the SKU code; when it is null, the element is written with its attributes and
    /// no text.
    /// </summary>
    [XmlRoot(ElementName = "ProductIdentifier")]
    public class ProductIdentifier
    {
        [XmlAttribute(AttributeName = "Agency")]
        public string Agency { get; set; }
        [XmlAttribute(AttributeName = "ProductIdentifierType")]
        public string ProductIdentifierType { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// Text carries the shortened barcode that Send derives from the pallet's external reference.
    /// </summary>
    [XmlRoot(ElementName = "Identifier")]
    public class Identifier
    {
        [XmlAttribute(AttributeName = "IdentifierCodeType")]
        public string IdentifierCodeType { get; set; }
        [XmlAttribute(AttributeName = "IdentifierType")]
        public string IdentifierType { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// Pairs a unit attribute with a text value; it is used both for per-reel weights in kilograms
    /// and for reel counts.
    /// </summary>
    [XmlRoot(ElementName = "Value")]
    public class Value
    {
        [XmlAttribute(AttributeName = "UOM")]
        public string UOM { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// Send fills Value and, for per-reel quantities, QuantityType; line-item quantities leave
    /// QuantityType null, so that attribute is omitted.
    /// </summary>
    [XmlRoot(ElementName = "Quantity")]
    public class Quantity
    {
        [XmlAttribute(AttributeName = "QuantityType")]
        public string QuantityType { get; set; }
        [XmlText]
        public string Text { get; set; }
        [XmlElement(ElementName = "Value")]
        public Value Value { get; set; } = new Value();
    }

    /// <summary>
    /// Send creates one reference per pallet, with the reel's barcode identifier and its net
    /// weight.
    /// </summary>
    [XmlRoot(ElementName = "ProductReference")]
    public class ProductReference
    {
        [XmlElement(ElementName = "Identifier")]
        public Identifier Identifier { get; set; } = new Identifier();
        [XmlElement(ElementName = "Quantity")]
        public Quantity Quantity { get; set; } = new Quantity();
        [XmlAttribute(AttributeName = "ProductReferenceType")]
        public string ProductReferenceType { get; set; }
        [XmlAttribute(AttributeName = "AssignedBy")]
        public string AssignedBy { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// Because the list uses XmlElement rather than XmlArray, each entry becomes a repeated
    /// ProductReference sibling with no wrapping element.
    /// </summary>
    [XmlRoot(ElementName = "Product")]
    public class Product
    {
        [XmlElement(ElementName = "ProductIdentifier")]
        public ProductIdentifier ProductIdentifier { get; set; } = new ProductIdentifier();
        [XmlElement(ElementName = "ProductReference")]
        public List<ProductReference> ProductReference { get; set; } = new List<ProductReference>();
    }

    /// <summary>
    /// ShipmentComplete is never set by Send, so a null value leaves the attribute out.
    /// </summary>
    [XmlRoot(ElementName = "InventoryStatusLineItem")]
    public class InventoryStatusLineItem
    {
        [XmlElement(ElementName = "InventoryStatusLineItemNumber")]
        public int InventoryStatusLineItemNumber { get; set; }
        [XmlElement(ElementName = "Product")]
        public Product Product { get; set; } = new Product();
        [XmlElement(ElementName = "Quantity")]
        public Quantity Quantity { get; set; } = new Quantity();
        [XmlAttribute(AttributeName = "ShipmentComplete")]
        public string ShipmentComplete { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "TotalQuantity")]
    public class TotalQuantity
    {
        [XmlElement(ElementName = "Value")]
        public Value Value { get; set; } = new Value();
    }

    /// <summary>
    /// Both totals are computed by Send from the finished line-item list rather than maintained
    /// incrementally.
    /// </summary>
    [XmlRoot(ElementName = "InventoryStatusSummary")]
    public class InventoryStatusSummary
    {
        [XmlElement(ElementName = "TotalNumberOfLineItems")]
        public int TotalNumberOfLineItems { get; set; }
        [XmlElement(ElementName = "TotalQuantity")]
        public TotalQuantity TotalQuantity { get; set; } = new TotalQuantity();
    }

    /// <summary>
    /// Shares the root name "InventoryStatus" with InventoryStatusEnvelopeBody. Line items are
    /// serialized as flat repeated elements between the header and the summary.
    /// </summary>
    [XmlRoot(ElementName = "InventoryStatus")]
    public class InventoryStatusBody
    {
        [XmlElement(ElementName = "InventoryStatusHeader")]
        public InventoryStatusHeader InventoryStatusHeader { get; set; } = new InventoryStatusHeader();
        [XmlElement(ElementName = "InventoryStatusLineItem")]
        public List<InventoryStatusLineItem> InventoryStatusLineItem { get; set; } = new List<InventoryStatusLineItem>();
        [XmlElement(ElementName = "InventoryStatusSummary")]
        public InventoryStatusSummary InventoryStatusSummary { get; set; } = new InventoryStatusSummary();
        [XmlAttribute(AttributeName = "xsi")]
        public string Xsi { get; set; }
        [XmlAttribute(AttributeName = "xsd")]
        public string Xsd { get; set; }
        [XmlAttribute(AttributeName = "InventoryStatusRequestDetailType")]
        public string InventoryStatusRequestDetailType { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// StrXml, InventoryStatusEnvelopeBody and Body only form the path from the envelope to the two
    /// parts that are serialized on their own.
    /// </summary>
    [XmlRoot(ElementName = "strXml")]
    public class StrXml
    {
        [XmlElement(ElementName = "InventoryStatus")]
        public InventoryStatusBody InventoryStatusBody { get; set; } = new InventoryStatusBody();
        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "InventoryStatus")]
    public class InventoryStatusEnvelopeBody
    {
        [XmlElement(ElementName = "strInfo")]
        public StrInfo StrInfo { get; set; } = new StrInfo();
        [XmlElement(ElementName = "strXml")]
        public StrXml StrXml { get; set; } = new StrXml();

    }

    [XmlRoot(ElementName = "Body")]
    public class Body
    {
        [XmlElement(ElementName = "InventoryStatus")]
        public InventoryStatusEnvelopeBody InventoryStatusEnvelopeBody { get; set; } = new InventoryStatusEnvelopeBody();
        [XmlAttribute(AttributeName = "encodingStyle")]
        public string EncodingStyle { get; set; }
        [XmlText]
        public string Text { get; set; }
    }
}
