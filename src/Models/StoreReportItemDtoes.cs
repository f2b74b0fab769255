/*
 * Binds a storeReportItemDtoes XML element, through XmlSerializer, to a list of report rows. Each
 * row has money sums, amounts and prices, plus the document, store, account and product it refers
 * to. The root class only collects the repeated storeReportItemDto elements, and every value lives
 * in the row class.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LormeDor.Front.Plugin.Kitchen.Models
{
    [XmlRoot(ElementName = "storeReportItemDto")]
    public class StoreReportItemDto
    {
        /// <summary>
        /// Sum and the other money fields are int, so a fractional value such as "12.5" in the XML
        /// makes XmlSerializer throw instead of rounding.
        /// </summary>
        [XmlElement(ElementName = "sum")]
        public int Sum { get; set; }
        [XmlElement(ElementName = "sumNds")]
        public int SumNds { get; set; }
        [XmlElement(ElementName = "sumWithoutNds")]
        public int SumWithoutNds { get; set; }
        /// <summary>
        /// Amount is double, unlike the int sums, so fractional quantities such as 0.25
        /// deserialize.
        /// </summary>
        [XmlElement(ElementName = "amount")]
        public double Amount { get; set; }
        [XmlElement(ElementName = "secondaryAmount")]
        public int SecondaryAmount { get; set; }
        [XmlElement(ElementName = "documentSum")]
        public int DocumentSum { get; set; }
        [XmlElement(ElementName = "firstEstimatedPurchasePrice")]
        public double FirstEstimatedPurchasePrice { get; set; }
        [XmlElement(ElementName = "secondEstimatedPurchasePrice")]
        public int SecondEstimatedPurchasePrice { get; set; }
        [XmlElement(ElementName = "cost")]
        public int Cost { get; set; }
        /// <summary>
        /// Date stays a string, so no date parsing takes place here and any text passes through
        /// unchanged.
        /// </summary>
        [XmlElement(ElementName = "date")]
        public string Date { get; set; }
        [XmlElement(ElementName = "type")]
        public string Type { get; set; }
        /// <summary>
        /// XmlSerializer accepts true, false, 1 or 0 here, and other text fails deserialization.
        /// </summary>
        [XmlElement(ElementName = "incoming")]
        public bool Incoming { get; set; }
        [XmlElement(ElementName = "documentType")]
        public string DocumentType { get; set; }
        [XmlElement(ElementName = "documentId")]
        public string DocumentId { get; set; }
        [XmlElement(ElementName = "documentNum")]
        public string DocumentNum { get; set; }
        [XmlElement(ElementName = "primaryStore")]
        public string PrimaryStore { get; set; }
        [XmlElement(ElementName = "secondaryAccount")]
        public string SecondaryAccount { get; set; }
        [XmlElement(ElementName = "product")]
        public string Product { get; set; }
        [XmlElement(ElementName = "ndsPercent")]
        public int NdsPercent { get; set; }
        [XmlElement(ElementName = "documentComment")]
        public string DocumentComment { get; set; }

    }

    [XmlRoot(ElementName = "storeReportItemDtoes")]
    public class StoreReportItemDtoes
    {
        /// <summary>
        /// XmlElement on a list makes each storeReportItemDto appear directly under the root
        /// element, with no wrapper element around the collection.
        /// </summary>
        [XmlElement(ElementName = "storeReportItemDto")]
        public List<StoreReportItemDto> StoreReportItemDto { get; set; }
    }
}
