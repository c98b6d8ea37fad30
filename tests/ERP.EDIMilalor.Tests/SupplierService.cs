/*
 * Lets tests place delivery notes where the supplier service serves them and read back the
 * messages it received. Each note is written as delivery message XML under deliveries/, named by a
 * fresh load code, and tracked so Dispose can delete it. Received messages are read from received/
 * and filtered by a text, because they persist between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ERP.EDIMilalor.Tests
{
    /// <summary>
    /// The folders of the supplier service stand-in that .ci/run starts: delivery notes put in
    /// deliveries/ for the test's duration, and the messages it received.
    /// </summary>
    public sealed class SupplierService : IDisposable
    {
        public static readonly string Folder = Path.Combine(ProgramRun.RepositoryRoot, "stubs", "SupplierService");
        /// <summary>
        /// Holds only the notes this instance wrote; received messages are never deleted here.
        /// </summary>
        private readonly List<string> _files = new List<string>();

        /// <summary>Puts a delivery note in the stand-in's folder and returns its load code.</summary>
        public string AddDeliveryNote(string number, DateTime date, string purchaseOrder, params (string Brand, int Weight, int Width, int Diameter, int Packages, string Quantity, string Package)[] lines)
        {
            // The load code names the file, and Inbound reports each note as Loading <code>...
            string loadCode = "L" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // Line numbers start at 1, and every line carries the same purchase order reference,
            // which decides the VMI handling in Inbound. Quantity is a string so it appears
            // verbatim, e.g. 850.5, whatever the culture.
            string items = string.Concat(lines.Select((x, i) => $@"
  <DeliveryMessageLineItem>
    <DeliveryMessageLineItemNumber>{i + 1}</DeliveryMessageLineItemNumber>
    <PurchaseOrderInformation><PurchaseOrderReference>{purchaseOrder}</PurchaseOrderReference></PurchaseOrderInformation>
    <Product>
      <ProductIdentifier Agency=""Supplier"" ProductIdentifierType=""BrandName"">{x.Brand}</ProductIdentifier>
      <Paper>
        <PaperCharacteristics><BasisWeight><DetailValue UOM=""GramsPerSquareMeter"">{x.Weight}</DetailValue></BasisWeight></PaperCharacteristics>
        <Reel><ReelConversionCharacteristics>
          <ReelWidth><Value UOM=""Millimeter"">{x.Width}</Value></ReelWidth>
          <ReelDiameter><Value UOM=""Millimeter"">{x.Diameter}</Value></ReelDiameter>
          <AdditionalText>Core 76 mm</AdditionalText>
        </ReelConversionCharacteristics></Reel>
      </Paper>
    </Product>
    <NumberOfPackages>{x.Packages}</NumberOfPackages>
    <Quantity QuantityType=""NetWeight""><Value UOM=""Kilogram"">{x.Quantity}</Value></Quantity>
    <PackageInformation PackageType=""Reel""><Identifier IdentifierCodeType=""Supplier"" IdentifierType=""Primary"">{x.Package}</Identifier></PackageInformation>
  </DeliveryMessageLineItem>"));
            string file = Path.Combine(Folder, "deliveries", loadCode + ".xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Month and day are written without padding, e.g. 3 and 10 for 10 March 2001.
            File.WriteAllText(file, $@"<DeliveryMessage DeliveryMessageType=""DeliveryMessage"" DeliveryMessageStatusType=""Original"">
  <DeliveryMessageHeader>
    <DeliveryMessageNumber>{number}</DeliveryMessageNumber>
    <DeliveryMessageDate><Date><Year>{date.Year}</Year><Month>{date.Month}</Month><Day>{date.Day}</Day></Date></DeliveryMessageDate>
  </DeliveryMessageHeader>{items}
</DeliveryMessage>");
            _files.Add(file);
            return loadCode;
        }

        /// <summary>The messages of a kind that the stand-in received and that contain the text.</summary>
        public static List<string> Received(string kind, string text)
        {
            // The kind_*.xml pattern selects one mode's messages. Matching a text such as a
            // document number or SKU singles out this test's messages among earlier ones.
            return Directory.GetFiles(Path.Combine(Folder, "received"), kind + "_*.xml").Select(File.ReadAllText).Where(x => x.Contains(text)).ToList();
        }

        public void Dispose()
        {
            _files.ForEach(File.Delete);
        }
    }
}
