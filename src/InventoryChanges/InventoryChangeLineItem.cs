/*
 * Defines three small XML types for line item data: a product identifier, a general identifier and
 * a measured value, each carrying its content as element text plus describing attributes.
 */
using System.Xml.Serialization;

namespace ERP.EDIMilalor.InventoryChanges
{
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
    [XmlRoot(ElementName = "Value")]
    public class Value
    {
        /// <summary>
        /// UOM names the unit of the Text quantity; the number stays a string, so nothing here
        /// parses or checks it.
        /// </summary>
        [XmlAttribute(AttributeName = "UOM")]
        public string UOM { get; set; }
        [XmlText]
        public string Text { get; set; }
    }
}
