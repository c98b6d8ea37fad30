/*
 * Classes that XmlSerializer maps to the elements of a delivery note: its number and date,
 * purchase-order reference, product identifier and reel measures. Nesting follows the XML, so a
 * date is read as DeliveryMessageHeader, DeliveryMessageDate, Date, then Year, Month and Day; leaf
 * texts stay strings through XmlText, except the date parts.
 */
using System.Xml.Serialization;

namespace ERP.EDIMilalor.DeliveryNotes
{
    /// <summary>
    /// XmlRoot names the element only when this class is the document root; nested, the XmlElement
    /// name on the property decides.
    /// </summary>
    [XmlRoot(ElementName="Date")]
	public class Date {
		/// <summary>
		/// An int, so an empty or non-numeric Year, Month or Day makes deserialising throw.
		/// </summary>
		[XmlElement(ElementName="Year")]
		public int Year { get; set; }
		[XmlElement(ElementName="Month")]
		public int Month { get; set; }
		[XmlElement(ElementName="Day")]
		public int Day { get; set; }
	}

	[XmlRoot(ElementName="DeliveryMessageDate")]
	public class DeliveryMessageDate {
		[XmlElement(ElementName="Date")]
		public Date Date { get; set; }
	}

	[XmlRoot(ElementName="DeliveryMessageHeader")]
	public class DeliveryMessageHeader {
		[XmlElement(ElementName="DeliveryMessageNumber")]
		public string DeliveryMessageNumber { get; set; }
		[XmlElement(ElementName="DeliveryMessageDate")]
		public DeliveryMessageDate DeliveryMessageDate { get; set; }
	}

	[XmlRoot(ElementName="PurchaseOrderReference")]
	public class PurchaseOrderReference {
		[XmlText]
		public string Text { get; set; }
	}

	[XmlRoot(ElementName="PurchaseOrderInformation")]
	public class PurchaseOrderInformation {
		[XmlElement(ElementName="PurchaseOrderReference")]
		public PurchaseOrderReference PurchaseOrderReference { get; set; }
	}

	[XmlRoot(ElementName="ProductIdentifier")]
	public class ProductIdentifier {
		/// <summary>
		/// Agency and ProductIdentifierType are attributes of the same element whose text fills
		/// Text; a missing attribute leaves null.
		/// </summary>
		[XmlAttribute(AttributeName="Agency")]
		public string Agency { get; set; }
		[XmlAttribute(AttributeName="ProductIdentifierType")]
		public string ProductIdentifierType { get; set; }
		[XmlText]
		public string Text { get; set; }
	}

	[XmlRoot(ElementName="DetailValue")]
	public class DetailValue {
		[XmlText]
		public string Text { get; set; }
	}

	[XmlRoot(ElementName="BasisWeight")]
	public class BasisWeight {
		[XmlElement(ElementName="DetailValue")]
		public DetailValue DetailValue { get; set; }
	}

	[XmlRoot(ElementName="PaperCharacteristics")]
	public class PaperCharacteristics {
		[XmlElement(ElementName="BasisWeight")]
		public BasisWeight BasisWeight { get; set; }
	}

	/// <summary>
	/// Shared by ReelWidth, ReelDiameter and ReelLength: the unit sits in the UOM attribute and the
	/// number stays unparsed in Text.
	/// </summary>
	[XmlRoot(ElementName="Value")]
	public class Value {
		[XmlAttribute(AttributeName="UOM")]
		public string UOM { get; set; }
		[XmlText]
		public string Text { get; set; }
	}

	[XmlRoot(ElementName="ReelWidth")]
	public class ReelWidth {
		[XmlElement(ElementName="Value")]
		public Value Value { get; set; }
	}

	[XmlRoot(ElementName="ReelDiameter")]
	public class ReelDiameter {
		[XmlElement(ElementName="Value")]
		public Value Value { get; set; }
	}

	[XmlRoot(ElementName="ReelLength")]
	public class ReelLength {
		[XmlElement(ElementName="Value")]
		public Value Value { get; set; }
	}

	[XmlRoot(ElementName="ConversionCode")]
	public class ConversionCode {
		[XmlText]
		public string Text { get; set; }
	}
}
