/*
 * Maps an XML reply whose root is a "string" element; the text of its InventoryChangeResponse
 * child lands in Response, and Program treats the value "SKIPPED" specially.
 */
using System.Xml.Serialization;

namespace ERP.EDIMilalor
{
    [XmlRoot(ElementName = "string", Namespace = "https://www.b2b.paper.saica.com/Webservices/")]
    public class InventoryChangeResponse
    {
        [XmlElement(ElementName = "InventoryChangeResponse")]
        public string Response { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
        [XmlText]
        public string Text { get; set; }
    }
}
