/*
 * Links a server document number to a local act identifier; the act editor stores it after
 * sending.
 */
using Newtonsoft.Json;
using System;

namespace LormeDor.Front.Plugin.Kitchen.Models
{
    public class ActCodeCache
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("guid")]
        public Guid GuidCache { get; set; }
    }
}
