/*
 * Maps a documentValidationResult XML element, through XmlSerializer, to whether a document is
 * valid, whether it has a warning, and its number.
 */
using System;
using System.Xml.Serialization;

namespace LormeDor.Front.Plugin.Kitchen.Models
{
    [XmlRoot(ElementName = "documentValidationResult")]
    public class DocumentValidationResult
    {
        [XmlElement(ElementName = "valid")]
        public Boolean Valid { get; set; }

        [XmlElement(ElementName = "warning")]
        public Boolean Warning { get; set; }

        [XmlElement(ElementName = "documentNumber")]
        public string DocumentNumber { get; set; }
    }
}
