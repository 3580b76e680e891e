/*
 * Holds a float x, y, z position that Json.NET maps to and from the lowercase JSON keys x, y and
 * z.
 */
using Newtonsoft.Json;

namespace GALVAFEN.RemoteDisplay
{
    public class ValrevioPosition
    {
        [JsonProperty("x")]
        public float X { get; set; }

        [JsonProperty("y")]
        public float Y { get; set; }

        [JsonProperty("z")]
        public float Z { get; set; }
    }
}
