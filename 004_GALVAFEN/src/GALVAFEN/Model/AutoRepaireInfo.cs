/*
 * Newtonsoft.Json shapes for a log settings payload: a body holds a "logs" list of items, each
 * giving a type, level and enabled flag.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GALVAFEN.Model
{
    public class LogItem
    {
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("level")]
        public string Level { get; set; }
        [JsonProperty("enable")]
        public bool Enable { get; set; }

    }
    
    public class LogBody
    {
        [JsonProperty("logs")]
        public List<LogItem> Logs { get; set; }
    }
}
