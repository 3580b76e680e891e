using RenvoLor.Charts.Models;
using System.Collections.Generic;

namespace RenvoLor.Charts.Business
{
    /// <summary>
    /// 参数图帮助类
    /// </summary>
    public class ChartSettingHelper
    {
        public ChartSettingHelper() { }

        /// <summary>
        /// device type
        /// </summary>
        public static List<string> DeviceTypes { get; } = new List<string> { "head", "left", "right" };

        /// <summary>
        /// The properties are get-only, but the lists can be changed, and any change is seen by
        /// every caller. Rotation entries come first, then yaw/pitch/roll, then positions tx, ty,
        /// tz.
        /// </summary>
        public static List<string> Measures { get; } = new List<string>
        {

            /// <summary>
            /// x轴度数
            /// </summary>
            "x", 
            /// <summary>
            /// y轴度数
            /// </summary>
            "y", 
            /// <summary>
            /// z轴度数
            /// </summary>
            "z",
           
            /// <summary>
            /// yaw度数
            /// </summary>
            "yaw", 
            /// <summary>
            /// pitch度数
            /// </summary>
            "pitch",
            /// <summary>
            /// roll度数
            /// </summary>
             "roll", 

            /// <summary>
            /// x轴位置数据
            /// </summary>
            "tx", 
            /// <summary>
            /// y轴位置数据
            /// </summary>
            "ty",

            /// <summary>
            /// z轴位置数据
            /// </summary>
            "tz" 
        };

        /// <summary>
        /// Streaming counter names, kept apart from the per-device Measures.
        /// </summary>
        public static List<string> LatencyMeasures { get; } = new List<string>
        {
            "TotalPackets",
            "PacketRate",
            "PacketsLostTotal", 
            "PacketsLostInSecond",
            "TotalSent",
            "SentRate",
            "TotalLatency",
            "TransportLatency",
            "DecodeLatency",
            "FecPercentage",
            "FecFailureTotal",
            "FecFailureInSecond"
        };
    }
}
