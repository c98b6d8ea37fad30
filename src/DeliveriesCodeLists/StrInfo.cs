/*
 * Holds the XML shapes of a request: StrInfo wraps an AuthInfo element and free text. AuthInfo's
 * properties have defaults, so a newly built StrInfo serializes with login fields and codes
 * already filled in.
 */
using System.Xml.Serialization;

namespace ERP.EDIMilalor.DeliveriesCodeLists
{
    [XmlRoot(ElementName = "AuthInfo")]
	public class AuthInfo
	{
		[XmlElement(ElementName = "Adm")]
		public int Adm { get; set; }
		[XmlElement(ElementName = "Login")]
		public string Login { get; set; } = "INTEGRATION_USER";
		[XmlElement(ElementName = "Password")]
		public string Password { get; set; } = "<password>";
		[XmlElement(ElementName = "InOutCompanyCode")]
		public int InOutCompanyCode { get; set; } = 100;
		[XmlElement(ElementName = "CustomerCode")]
		public int CustomerCode { get; set; } = 10702;
		[XmlElement(ElementName = "Saicanet")]
		public int Saicanet { get; set; } = 1;
	}

	[XmlRoot(ElementName = "strInfo")]
	public class StrInfo
	{
		[XmlElement(ElementName = "AuthInfo")]
		public AuthInfo AuthInfo { get; set; } = new AuthInfo();
		[XmlText]
		public string Text { get; set; } 
	}
}
