/*
 * JSON shape of a locally saved act: its identifier and its product lines, each a product Guid
 * with a count, as the act editor writes on save.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LormeDor.Front.Plugin.Kitchen.Models
{
    public class NewActCache
    {
        [JsonProperty("products")]
        public List<Product> Products { get; set; }
        [JsonProperty("guid")]
        public Guid GuidCache { get; set; }
    }

    public class Product
    {
        [JsonProperty("productId")]
        public Guid ProductId { get; set; }
        [JsonProperty("count")]
        public int Count { get; set; }

    }
}
