using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GALVAFEN
{
    /// <summary>
    /// A request of the PC-headset ZMQ channel; ZMQSession dispatches on MessageType.
    /// </summary>
    public class ZmqRequest
    {
        public string MessageType { get; set; }

        public JToken Body { get; set; }
    }

    /// <summary>
    /// The reply to a ZMQ request, serialized as {"code":..,"message":..,"body":..}.
    /// </summary>
    public class ZmqResponse
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("body")]
        public object Body { get; set; }

        public static ZmqResponse CreateSuccessResponse()
        {
            return new ZmqResponse { Code = 200, Message = "OK" };
        }

        public static ZmqResponse CreateBadRequestResponse()
        {
            return new ZmqResponse { Code = 400, Message = "Bad Request" };
        }
    }

    /// <summary>
    /// A reply of the headset whose body has the type T.
    /// </summary>
    public class ZmqRequestInfo<T>
    {
        public string MessageType { get; set; }

        public T Body { get; set; }
    }

    public class ZMQStartALVRResult
    {
        public bool Result { get; set; }
    }

    /// <summary>
    /// The game list sent to the headset: {"source":"steam","applications":[...]}.
    /// </summary>
    public class SteamVRGameList
    {
        public string source { get; set; }

        public JObject[] applications { get; set; }

        public bool IsGameListEnd { get; set; }
    }

    /// <summary>
    /// The root of SteamVR's steamapps.vrmanifest.
    /// </summary>
    public class Root
    {
        public List<ApplicationsItem> applications { get; set; }
    }

    public class ApplicationsItem
    {
        public string app_key { get; set; }
        public string arguments { get; set; }
        public string binary_path_windows { get; set; }
        public string image_path { get; set; }
        public string launch_type { get; set; }
        public string url { get; set; }
        public string working_directory { get; set; }
        public Strings strings { get; set; }
    }

    public class Strings
    {
        public En_us en_us { get; set; }
    }

    public class En_us
    {
        public string name { get; set; }
    }

    /// <summary>
    /// One row of WMI's Win32_VideoController.
    /// </summary>
    public class XianKaInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string DriverVersion { get; set; }
    }

    /// <summary>
    /// The root of Assets\Graphicscard.json: the graphics cards a headset type supports and the driver
    /// version each needs.
    /// </summary>
    public class RootGraphicsCards
    {
        public List<PchGraphicsCardsInfoItem> pchGraphicsCardsInfo { get; set; }
    }

    public class PchGraphicsCardsInfoItem
    {
        public string graphicscardnumber { get; set; }
        public string graphicscardbrand { get; set; }
        public string graphicscardtype { get; set; }
        public string equipmenttype { get; set; }
        public string driveversion { get; set; }
    }

    /// <summary>
    /// The measured network quality of one gateway and Wi-Fi type.
    /// </summary>
    public class NetPerformanceItem
    {
        public string WifiType { get; set; }
        public string GatewayMac { get; set; }
        public int NetDelay { get; set; }
        public int NetBandWidth { get; set; }
    }

    /// <summary>
    /// The update server's description of a new version.
    /// </summary>
    public class VersionInfo
    {
        public string versionname { get; set; }
        public string description { get; set; }
        public string url { get; set; }
    }

    /// <summary>
    /// The tracking parts found missing before a wired connect; the parts combine as flags.
    /// </summary>
    [Flags]
    public enum WaringTypes
    {
        None = 0,
        LostBase = 1,
        Lost2Hands = 2,
        Lost1Hand = 4,
    }

    /// <summary>
    /// Settings.RenderIndex: 0 to 4 index the resolution tables of DevSolution, 5 is the custom bitrate.
    /// </summary>
    public enum ERenderQuality
    {
        eDefault = 0,
        eUltra = 1,
        eHigh = 2,
        eMedium = 3,
        eLow = 4,
        eCustome = 5,
    }

    /// <summary>
    /// Which status picture the device page shows.
    /// </summary>
    public enum ImageStates
    {
        Searching,
        SearchFailed,
        UsbConnected,
        UsbDisconnect,
        WirelessConnected,
        WirelessDisconnect,
    }

    /// <summary>
    /// The device family chosen in the user guide (Settings.DeviceCurrentType).
    /// </summary>
    public enum DeviceType
    {
        AndroidDevice,
        VR_VALREVIONormal,
        VR_VALREVIOSonic,
    }
}
