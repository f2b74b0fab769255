/*
 * JSON shape for an account record with id, name and type, mapped through Newtonsoft.Json property
 * names.
 */
using Newtonsoft.Json;
using System;

namespace LormeDor.Front.Plugin.Kitchen.Models
{
    public class AccountEntity
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
