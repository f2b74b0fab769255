/*
 * Describes a document XML element for XmlSerializer. It holds the source and target store, an
 * incoming date, a status, a comment and a nested items element. The XML element names come from
 * the attributes, not from the property names.
 */
using System;
using System.Xml.Serialization;

namespace LormeDor.Front.Plugin.Kitchen.Models
{

    [XmlRoot(ElementName = "document")]
    public class ProductionDocumentModel
    {

        [XmlElement(ElementName = "storeFrom")]
        public string StoreFrom { get; set; }

        [XmlElement(ElementName = "storeTo")]
        public string StoreTo { get; set; }

        /// <summary>
        /// XmlSerializer reads and writes DateTime as xs:dateTime text, so deserialization fails if
        /// this element holds any other format.
        /// </summary>
        [XmlElement(ElementName = "dateIncoming")]
        public DateTime DateIncoming { get; set; }

        [XmlElement(ElementName = "status")]
        public string Status { get; set; }

        [XmlElement(ElementName = "comment")]
        public string Comment { get; set; }

        [XmlElement(ElementName = "items")]
        public Items Items { get; set; }
    }
}
