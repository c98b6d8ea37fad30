using System.Xml.Serialization;

namespace ERP.EDIMilalor.InventoryChanges
{
    /// <summary>
    /// Serialized alone by GetInfo as the strInfo form value. The default CustomerCode matches the
    /// location code written in the report header.
    /// </summary>
    [XmlRoot(ElementName = "AuthInfo")]
    public class AuthInfo
    {
        [XmlElement(ElementName = "Adm")]
        public int Adm { get; set; }
        [XmlElement(ElementName = "Login")]
        public string Login { get; set; } = "<login>";
        [XmlElement(ElementName = "Password")]
        public string Password { get; set; } = "<password>";
        [XmlElement(ElementName = "InOutCompanyCode")]
        public int InOutCompanyCode { get; set; } = 100;
        [XmlElement(ElementName = "CustomerCode")]
        public int CustomerCode { get; set; } = 10702;
        [XmlElement(ElementName = "Saicanet")]
        public int Saicanet { get; set; } = 1;

    }
}
