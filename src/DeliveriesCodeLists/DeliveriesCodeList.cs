/*
 * Calls the supplier's deliveries web service with form-encoded POSTs and turns its XML replies
 * into objects. Post builds the URL from the SupplierService:BaseAddress setting plus a service
 * path, adds the serialized AuthInfo as strInfo and then each named field, and HTML-decodes the
 * body before deserializing it as the requested type. Send uses Post for the load-code list, and
 * the Table, NewDataSet and DeliveriesCodeListResponse classes mirror that reply: a string root
 * wrapping a dataset of rows, each holding one CodCarga.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ERP.Domain;
using RestSharp;

namespace ERP.EDIMilalor.DeliveriesCodeLists
{
    [XmlRoot(ElementName = "Table")]
    public class Table
    {
        [XmlElement(ElementName = "CodCarga")]
        public string CodCarga { get; set; }
    }

    [XmlRoot(ElementName = "NewDataSet")]
    public class NewDataSet
    {
        [XmlElement(ElementName = "Table")]
        public List<Table> Table { get; set; }
    }

    /// <summary>
    /// Post HTML-decodes the body first, so escaped dataset markup inside this root parses as real
    /// elements.
    /// </summary>
    [XmlRoot(ElementName = "string", Namespace = "https://saicanet.saica.es/Webservices/")]
    public class DeliveriesCodeListResponse
    {
        [XmlElement(ElementName = "NewDataSet")]
        public NewDataSet NewDataSet { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
        /// <summary>
        /// Takes any character content of the root that is not mapped to NewDataSet.
        /// </summary>
        [XmlText]
        public string Text { get; set; }
    }

    public class DeliveriesCodeList
    {
        /// <summary>
        /// Post builds a fresh instance on each call, so strInfo always comes from a
        /// default-constructed StrInfo.
        /// </summary>
        public StrInfo StrInfo { get; set; } = new StrInfo();

        /// <summary>
        /// Serializes only the AuthInfo object, sent as the "strInfo" form field.
        /// </summary>
        public string GetInfo()
        {
            return XmlFragment.Serialize(StrInfo.AuthInfo);
        }

        /// <summary>
        /// Asks for the load codes of the delivery notes dated within the window (dd/MM/yyyy).
        /// </summary>
        public static Task<DeliveriesCodeListResponse> Send(string startDate, string endDate)
        {
            return Post<DeliveriesCodeListResponse>("Deliveries.asmx/DeliveriesCodeList", ("startDate", startDate), ("endDate", endDate));
        }

        /// <summary>
        /// Posts strInfo and the given form fields to the deliveries service path. Returns null on a
        /// non-OK status, an empty body or any exception; otherwise the HTML-decoded body parsed as T.
        /// </summary>
        internal static async Task<T> Post<T>(string path, params (string Name, string Value)[] fields) where T : class
        {
            var client = new RestClient(AppSettings.GetValue("SupplierService:BaseAddress") + path);
            var request = new RestRequest();
            // With no timeout set, a stalled service keeps the awaiting caller waiting
            // indefinitely.
            request.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
            request.Method = Method.Post;
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddParameter("strInfo", new DeliveriesCodeList().GetInfo(), true);
            foreach (var field in fields)
            {
                request.AddParameter(field.Name, field.Value, true);
            }
            try
            {
                var response = await client.ExecuteAsync(request);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // The catch below turns this into a null return, so callers cannot tell a bad
                    // status from a parse failure.
                    throw new Exception("Some Error Occured " + response.Content + " " + response.StatusDescription);
                }
                if (!string.IsNullOrEmpty(response.Content))
                {
                    // If T's root element does not match the reply, Deserialize throws, which also
                    // yields null.
                    var serializer = new XmlSerializer(typeof(T));
                    using (TextReader reader = new StringReader(WebUtility.HtmlDecode(response.Content)))
                    {
                        return (T)serializer.Deserialize(reader);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }
    }
}
