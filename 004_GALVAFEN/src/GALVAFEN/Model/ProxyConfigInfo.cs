/*
 * Newtonsoft.Json shapes for a proxy configuration whose "groups" list holds forwarding entries,
 * each with local and remote network and address strings, a direction, integer from and to values,
 * and a tag.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace GALVAFEN.Model
{
    public class ProxyConfig
    {
        [JsonProperty("groups")]
        public List<ProxyItem> Groups { get; set; }
        
      
    }

    public class ProxyItem
    {
        /// <summary>
        /// Read and written under the "local_network" key; only the attribute decides the JSON
        /// name, not the property name.
        /// </summary>
        [JsonProperty("local_network")]
        public string LocakNetwork { get; set; }
        [JsonProperty("local_addr")]
        public string LocalAddr { get; set; }
        [JsonProperty("remote_network")]
        public string RemoteNetwork { get; set; }
        [JsonProperty("remote_addr")]
        public string RemoteAddr { get; set; }
        [JsonProperty("direction")]
        public string Direction { get; set; }
        /// <summary>
        /// The "from" and "to" values are plain integers with no range check here.
        /// </summary>
        [JsonProperty("from")]
        public int From { get; set; }
        [JsonProperty("to")]
        public int To { get; set; }
        [JsonProperty("tag")]
        public string Tag { get; set; }
        
    }
}
