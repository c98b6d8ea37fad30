/*
 * Declares the XmlSerializer mapping classes for goods-receipt messages. They cover a reply
 * wrapper whose root element is named "string", an authentication block, and a GoodsReceipt
 * document built from a header and a summary. The header carries receipt and delivery message
 * numbers and an arrival date split into a time string and integer year, month and day. The
 * summary holds one total quantity whose Value child has a unit attribute and the amount as text.
 * Property initializers create nested objects, so callers can assign deep paths without building
 * parents first.
 */
using System;
using System.Linq.Expressions;
using System.Net.Http;
using System.Xml;
using System.Xml.Serialization;
using RestSharp;

namespace ERP.EDIMilalor.GoodReceipts
{
    /// <summary>
    /// Response maps a GoodReceiptResponse child element, while Text picks up character data placed
    /// directly inside the root, so a payload sent as plain text lands in Text.
    /// </summary>
    [XmlRoot(ElementName="string", Namespace = "https://b2bnet.paper-supplier.example/Webservices/")]
    public class GoodReceiptResponse {
        [XmlElement(ElementName="GoodReceiptResponse")]
        public string Response { get; set; }
        [XmlAttribute(AttributeName="xmlns")]
        public string Xmlns { get; set; }
        [XmlText]
        public string Text { get; set; }
    }
    
    /// <summary>
    /// Serialized alone as the strInfo field by InventoryChange.GetInfo. The default values set here
    /// are the ones sent, because Send never overrides them.
    /// </summary>
    [XmlRoot(ElementName="AuthInfo")]
    public class AuthInfo {
            /// <summary>
            /// Adm has no initializer, so it is written as 0 unless a caller sets it; the other
            /// fields start from fixed defaults.
            /// </summary>
            [XmlElement(ElementName="Adm")]
            public int Adm { get; set; }
            [XmlElement(ElementName="Login")]
            public string Login { get; set; } = "INTEGRATION_USER"; 
            [XmlElement(ElementName="Password")]
            public string Password { get; set; } = "<password>";
            [XmlElement(ElementName="InOutCompanyCode")]
            public int InOutCompanyCode { get; set; } = 100;
            [XmlElement(ElementName="CustomerCode")]
            public int CustomerCode { get; set; } = 10702;
            [XmlElement(ElementName="Saicanet")]
            public int Saicanet { get; set; } = 1;
        }

        /// <summary>
        /// Type and Text stay null unless set, and XmlSerializer writes no attribute or text for a
        /// null string.
        /// </summary>
        [XmlRoot(ElementName="strInfo")]
        public class StrInfo {
            [XmlElement(ElementName="AuthInfo")]
            public AuthInfo AuthInfo { get; set; } = new AuthInfo();
            [XmlAttribute(AttributeName="type")]
            public string Type { get; set; }
            [XmlText]
            public string Text { get; set; }
        }

        /// <summary>
        /// Time is a free-form string while the date is three integers, so the two are filled
        /// separately and nothing here checks that they agree.
        /// </summary>
        [XmlRoot(ElementName="GoodsReceiptArrivalDate")]
        public class GoodsReceiptArrivalDate {
            [XmlElement(ElementName="Time")]
            public string Time { get; set; }
            [XmlElement(ElementName="Date")]
            public Date Date { get; set; } = new Date();
        }

        /// <summary>
        /// Each part is written as a plain integer without padding, so the fifth month appears as
        /// 5, not 05.
        /// </summary>
        [XmlRoot(ElementName="Date")]
        public class Date {
            [XmlElement(ElementName="Year")]
            public int Year { get; set; }
            [XmlElement(ElementName="Month")]
            public int Month { get; set; }
            [XmlElement(ElementName="Day")]
            public int Day { get; set; }
        }

        [XmlRoot(ElementName="GoodsReceiptHeader")]
        public class GoodsReceiptHeader {
            [XmlElement(ElementName="GoodsReceiptNumber")]
            public string GoodsReceiptNumber { get; set; }
            [XmlElement(ElementName="DeliveryMessageNumber")]
            public string DeliveryMessageNumber { get; set; }
            [XmlElement(ElementName="GoodsReceiptArrivalDate")]
            public GoodsReceiptArrivalDate GoodsReceiptArrivalDate { get; set; } = new GoodsReceiptArrivalDate();
        }

        /// <summary>
        /// The amount is a string, so the caller chooses its number format; UOM becomes an
        /// attribute of the Value element.
        /// </summary>
        [XmlRoot(ElementName="Value")]
        public class Value {
            [XmlAttribute(AttributeName="UOM")]
            public string UOM { get; set; }
            [XmlText]
            public string Text { get; set; }
        }

        [XmlRoot(ElementName="TotalQuantity")]
        public class TotalQuantity {
            [XmlElement(ElementName="Value")]
            public Value Value { get; set; } = new Value();
            [XmlAttribute(AttributeName="QuantityType")]
            public string QuantityType { get; set; }
            [XmlText]
            public string Text { get; set; }
        }

        [XmlRoot(ElementName="GoodsReceiptSummary")]
        public class GoodsReceiptSummary {
            [XmlElement(ElementName="TotalQuantity")]
            public TotalQuantity TotalQuantity { get; set; } = new TotalQuantity();
        }

        /// <summary>
        /// Header and summary are always written because they are pre-created, while the four
        /// string attributes are left out as long as they stay null.
        /// </summary>
        [XmlRoot(ElementName="GoodsReceipt")]
        public class GoodsReceipt {
            [XmlElement(ElementName="GoodsReceiptHeader")]
            public GoodsReceiptHeader GoodsReceiptHeader { get; set; } = new GoodsReceiptHeader();
            [XmlElement(ElementName="GoodsReceiptSummary")]
            public GoodsReceiptSummary GoodsReceiptSummary { get; set; } = new GoodsReceiptSummary();
            [XmlAttribute(AttributeName="xsi")]
            public string Xsi { get; set; }
            [XmlAttribute(AttributeName="xsd")]
            public string Xsd { get; set; }
            [XmlAttribute(AttributeName="GoodsReceiptStatusType")]
            public string GoodsReceiptStatusType { get; set; }
            [XmlAttribute(AttributeName="GoodsReceiptAcceptance")]
            public string GoodsReceiptAcceptance { get; set; }
            [XmlText]
            public string Text { get; set; }
        }
}
