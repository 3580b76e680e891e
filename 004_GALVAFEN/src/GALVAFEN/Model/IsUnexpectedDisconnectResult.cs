/*
 * JSON result for a disconnect check, carrying a state string, destination IP and an integer
 * last-connection value.
 */
using Newtonsoft.Json;

namespace GALVAFEN.Model
{
    public class IsUnexpectedDisconnectResult
    {
        [JsonProperty("state")]
        public string State { get; set; }
        [JsonProperty("destIP")]
        public string DestIP { get; set; }
        [JsonProperty("lastConnection")]
        public int LastConnection { get; set; }
    }
}
