/*
 * JSON shape for one game repair entry, naming the game, its folder, its configuration path and a
 * correct configuration path.
 */
using Newtonsoft.Json;

namespace GALVAFEN.Model
{
    public class GameRepairItem
    {
        [JsonProperty("gameName")]
        public string GameName { get; set; }
        [JsonProperty("gameFolder")]
        public string GameFolder { get; set; }
        [JsonProperty("configPath")]
        public string ConfigPath { get; set; }
        [JsonProperty("correctConfigPath")]
        public string CorrectConfigPath { get; set; }
    }

}
