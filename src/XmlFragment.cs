using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ERP.EDIMilalor
{
    internal static class XmlFragment
    {
        /// <summary>
        /// Serializes an object as one bare, unindented fragment, with no XML declaration and no
        /// namespace declarations, ready to post as a form field.
        /// </summary>
        public static string Serialize(object value)
        {
            var xmlSerializer = new XmlSerializer(value.GetType());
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
                    xmlSerializer.Serialize(xmlWriter, value, xmlNamespaces);
                }
                return stringWriter.ToString();
            }
        }
    }
}
