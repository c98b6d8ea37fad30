/*
 * Defines the XML shape of an inventory change header for XmlSerializer, as nested classes mapped
 * to elements, attributes and text. Each nested property starts as a fresh instance, so callers
 * can set deep values such as the issued date's Year directly, and those parent elements are
 * written even when left empty.
 */
using System.Xml.Serialization;

namespace ERP.EDIMilalor.InventoryChanges
{
    /// <summary>
    /// The date is split into three ints, so an unset part serializes as 0 rather than being left
    /// out.
    /// </summary>
    [XmlRoot(ElementName = "Date")]
    public class Date
    {
        [XmlElement(ElementName = "Year")]
        public int Year { get; set; }
        [XmlElement(ElementName = "Month")]
        public int Month { get; set; }
        [XmlElement(ElementName = "Day")]
        public int Day { get; set; }
    }

    [XmlRoot(ElementName = "InventoryChangeIssuedDate")]
    public class InventoryChangeIssuedDate
    {
        [XmlElement(ElementName = "Date")]
        public Date Date { get; set; } = new Date();
        /// <summary>
        /// Time is free text; nothing here checks or formats it.
        /// </summary>
        [XmlElement(ElementName = "Time")]
        public string Time { get; set; }
    }

    [XmlRoot(ElementName = "InventoryChangeReasonCode")]
    public class InventoryChangeReasonCode
    {
        [XmlAttribute(AttributeName = "Agency")]
        public string Agency { get; set; }
        /// <summary>
        /// XmlText writes this value as the element's inner text, next to the Agency attribute.
        /// </summary>
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "InventoryChangeReason")]
    public class InventoryChangeReason
    {
        [XmlElement(ElementName = "InventoryChangeReasonCode")]
        public InventoryChangeReasonCode InventoryChangeReasonCode { get; set; } = new InventoryChangeReasonCode();
        [XmlElement(ElementName = "ReasonDescription")]
        public string ReasonDescription { get; set; }
    }

    [XmlRoot(ElementName = "LocationParty")]
    public class LocationParty
    {
        /// <summary>
        /// XmlSerializer leaves out attributes whose string is null, so any of these three may be
        /// missing from the output.
        /// </summary>
        [XmlAttribute(AttributeName = "PartyType")]
        public string PartyType { get; set; }
        [XmlAttribute(AttributeName = "LocationCode")]
        public string LocationCode { get; set; }
        [XmlAttribute(AttributeName = "LogisticsRole")]
        public string LogisticsRole { get; set; }
    }

    [XmlRoot(ElementName = "InventoryChangeReference")]
    public class InventoryChangeReference
    {
        [XmlAttribute(AttributeName = "InventoryChangeReferenceType")]
        public string InventoryChangeReferenceType { get; set; }
        [XmlAttribute(AttributeName = "AssignedBy")]
        public string AssignedBy { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// This root name applies only when a header is serialized on its own; InventoryChangeNumber,
    /// if left null, is omitted.
    /// </summary>
    [XmlRoot(ElementName = "InventoryChangeHeader")]
    public class InventoryChangeHeader
    {
        [XmlElement(ElementName = "InventoryChangeNumber")]
        public string InventoryChangeNumber { get; set; }
        [XmlElement(ElementName = "InventoryChangeIssuedDate")]
        public InventoryChangeIssuedDate InventoryChangeIssuedDate { get; set; } = new InventoryChangeIssuedDate();
        [XmlElement(ElementName = "InventoryChangeReason")]
        public InventoryChangeReason InventoryChangeReason { get; set; } = new InventoryChangeReason();
        [XmlElement(ElementName = "LocationParty")]
        public LocationParty LocationParty { get; set; } = new LocationParty();
        [XmlElement(ElementName = "InventoryChangeReference")]
        public InventoryChangeReference InventoryChangeReference { get; set; } = new InventoryChangeReference();
    }
}
