// Stand-in for the paper supplier's B2B web service (the real one can't be reached from here).
// It serves the five form POSTs that ERP.EDIMilalor makes, under /WebservicesB2B/:
// delivery notes are read from <LoadCode>.xml files in the --deliveries folder (default
// deliveries/ beside it), and every message received is kept in the --received folder (default
// received/ beside it) and answered with a text computed from it. It checks no password.
using System.Globalization;
using System.Xml.Linq;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
string deliveries = Path.GetFullPath(app.Configuration["deliveries"] ?? Path.Combine(app.Environment.ContentRootPath, "deliveries"));
string received = Path.GetFullPath(app.Configuration["received"] ?? Path.Combine(app.Environment.ContentRootPath, "received"));
Directory.CreateDirectory(deliveries);
Directory.CreateDirectory(received);

const string b2bNamespace = "https://www.b2b.paper.saica.com/Webservices/";
const string goodsReceiptNamespace = "https://b2bnet.paper-supplier.example/Webservices/";
const string deliveriesNamespace = "https://saicanet.saica.es/Webservices/";

// The answer of an .asmx method: a "string" element holding the escaped XML text.
IResult AsmxString(string ns, XElement content) =>
    Results.Content(new XElement(XName.Get("string", ns), content.ToString(SaveOptions.DisableFormatting)).ToString(), "text/xml");

IEnumerable<XElement> Named(XContainer container, string name) =>
    container.Descendants().Where(x => x.Name.LocalName == name);

// Reads strInfo's AuthInfo login (no check) and parses strXml; null when strXml is malformed.
async Task<XDocument> ReadMessage(HttpRequest request, string kind)
{
    var form = await request.ReadFormAsync();
    string login = null;
    try { login = Named(XDocument.Parse(form["strInfo"].ToString()), "Login").FirstOrDefault()?.Value; } catch (System.Xml.XmlException) { }
    try
    {
        string text = form["strXml"].ToString();
        var message = XDocument.Parse(text);
        string file = Path.Combine(received, $"{kind}_{DateTime.Now:yyyyMMddHHmmssfffffff}.xml");
        File.WriteAllText(file, text);
        Console.WriteLine($"{kind} from {login ?? "(no login)"} kept as {file}");
        return message;
    }
    catch (System.Xml.XmlException)
    {
        return null;
    }
}

app.MapPost("/WebservicesB2B/Inventory.asmx/InventoryChange", async (HttpRequest request) =>
{
    var message = await ReadMessage(request, "InventoryChange");
    if (message == null) return Results.BadRequest("strXml is not well-formed XML");
    string number = Named(message, "InventoryChangeNumber").FirstOrDefault()?.Value;
    int lines = Named(message, "InventoryChangeLineItem").Count();
    int reels = Named(message, "ProductReference").Count(x => (string)x.Attribute("ProductReferenceType") == "Reel");
    return AsmxString(b2bNamespace, new XElement("InventoryChangeResponse", $"InventoryChange {number} received: {lines} line items, {reels} reels"));
});

app.MapPost("/WebservicesB2B/Inventory.asmx/InventoryStatus", async (HttpRequest request) =>
{
    var message = await ReadMessage(request, "InventoryStatus");
    if (message == null) return Results.BadRequest("strXml is not well-formed XML");
    string number = Named(message, "InventoryStatusNumber").FirstOrDefault()?.Value;
    int lines = Named(message, "InventoryStatusLineItem").Count();
    int reels = Named(message, "ProductReference").Count();
    return Results.Content(new XElement("InventoryStatusResponse", $"InventoryStatus {number} received: {lines} line items, {reels} reels").ToString(), "text/xml");
});

app.MapPost("/WebservicesB2B/GoodsReceipt.asmx/GoodReceipt", async (HttpRequest request) =>
{
    var message = await ReadMessage(request, "GoodReceipt");
    if (message == null) return Results.BadRequest("strXml is not well-formed XML");
    string number = Named(message, "GoodsReceiptNumber").FirstOrDefault()?.Value;
    var total = Named(message, "TotalQuantity").Elements().FirstOrDefault(x => x.Name.LocalName == "Value");
    return AsmxString(goodsReceiptNamespace, new XElement("GoodReceiptResponse", $"GoodsReceipt {number} received: {total?.Value} {(string)total?.Attribute("UOM")}"));
});

app.MapPost("/WebservicesB2B/Deliveries.asmx/DeliveriesCodeList", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    if (!DateTime.TryParseExact(form["startDate"].ToString(), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var start)
        || !DateTime.TryParseExact(form["endDate"].ToString(), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var end))
    {
        return Results.BadRequest("startDate and endDate must be dd/MM/yyyy");
    }
    var dataSet = new XElement("NewDataSet");
    foreach (string file in Directory.GetFiles(deliveries, "*.xml").OrderBy(x => x, StringComparer.Ordinal))
    {
        var date = Named(Named(XDocument.Load(file), "DeliveryMessageDate").First(), "Date").First();
        var day = new DateTime((int)Named(date, "Year").First(), (int)Named(date, "Month").First(), (int)Named(date, "Day").First());
        if (day >= start && day <= end)
        {
            dataSet.Add(new XElement("Table", new XElement("CodCarga", Path.GetFileNameWithoutExtension(file))));
        }
    }
    return AsmxString(deliveriesNamespace, dataSet);
});

app.MapPost("/WebservicesB2B/Deliveries.asmx/DeliveryNote", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    string codCarga = form["codCarga"].ToString();
    string file = Path.Combine(deliveries, codCarga + ".xml");
    if (codCarga.Length == 0 || Path.GetFileName(file) != codCarga + ".xml" || !File.Exists(file))
    {
        return Results.NotFound();
    }
    return AsmxString(deliveriesNamespace, XDocument.Load(file).Root);
});

app.Run();
