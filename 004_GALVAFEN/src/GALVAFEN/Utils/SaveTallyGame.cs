/*
 * SaveTallyGame holds a per-game usage record keyed by MAC address, device type and the nolo flag.
 * stopWatch copies the name, id, start and stop times from a SaveTallyGameList entry, leaving the
 * other fields as they are.
 */
using Newtonsoft.Json;
using ValrevioWpfCommon;
namespace GALVAFEN.Utils
{
    class SaveTallyGame
    {
        public SaveTallyGame()
        {
            macip = CommonFun.GetMacAddr();
        }
        public void ConnectSetValue(string equipmenttype1)
        {
            equipmenttype = equipmenttype1;
        }
        public void Setincludenolo(string nolo)
        {
            includenolo = nolo;
        }
        public void stopWatch(SaveTallyGameList gamelist)
        {
            starttime = gamelist.GameStart;
            stoptime = gamelist.GameStop;
            gamename = gamelist.GameName;
            gameid = gamelist.GameId;

        }

        public string macip { get; set; }
        public string equipmenttype { get; set; }
        public string includenolo { get; set; }
        public string gamename { get; set; }
        public string starttime { get; set; }
        public string stoptime { get; set; }
        public string gameid { get; set; }
    }


    class SaveTallyGameList
    {
        public SaveTallyGameList() { }

        /// <summary>
        /// Excluded from JSON, so the executable name is used in code but never written.
        /// </summary>
        [JsonIgnore]
        public string ExeName { get; set; }
        public string GameName { get; set; }
        public string GameStart { get; set; }
        public string GameStop { get; set; }
        public string GameId { get; set; }




    }
}
