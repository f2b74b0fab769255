/*
 * XML shapes for a list of act items: each item holds a row number, a product identifier as text
 * and an amount, and Items wraps them under an items root.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LormeDor.Front.Plugin.Kitchen.Models
{
    [XmlRoot(ElementName = "item")]
    public class Item
    {
        [XmlElement(ElementName = "num")]
        public int Num { get; set; }

        [XmlElement(ElementName = "product")]
        public string Product { get; set; }

        [XmlElement(ElementName = "amount")]
        public int Amount { get; set; }
    }

    [XmlRoot(ElementName = "items")]
    public class Items
    {
        [XmlElement(ElementName = "item")]
        public List<Item> Item { get; set; }
    }
}
