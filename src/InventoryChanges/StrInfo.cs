/*
 * Wraps AuthInfo in an strInfo element with a type attribute and text; AuthInfo starts as a new
 * instance.
 */
using System;
using System.Xml.Serialization;

namespace ERP.EDIMilalor.InventoryChanges
{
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
}
