/*
 * JSON response base that carries the server's responseCode string.
 */
using Newtonsoft.Json;

namespace DravoRix
{
    public class ResponseBase
    {
        [JsonProperty("responseCode")]
        public string ResponseCode;
    }
}
