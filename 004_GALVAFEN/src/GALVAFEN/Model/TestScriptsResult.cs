/*
 * Newtonsoft.Json shapes for a client command result: type, action, error flag and a list of
 * devices with loosely typed values.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GALVAFEN.Model
{
    public class OnClientCommandResult
    {
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("devices")]
        public List<DevicesInfo> Devices { get; set; }
        [JsonProperty("action")]
        public string Action { get; set; }
        [JsonProperty("hasError")]
        public bool HasError { get; set; }
    }

    public class DevicesInfo
    {
        [JsonProperty("deviceType")]
        public string DeviceType { get; set; }
        /// <summary>
        /// Values are typed as object, so Newtonsoft.Json fills them with primitives, or with
        /// JObject or JArray for nested JSON.
        /// </summary>
        [JsonProperty("values")]
        public Dictionary<string,object> DeviceValues { get; set; }
    }
}
