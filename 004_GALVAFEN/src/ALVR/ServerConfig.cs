/*
 * Keeps the streaming driver's settings in one shared object. Instance loads the file under the
 * driver folder on first use, and each setter method changes DriverConfig and then rewrites the
 * file. Loading falls back to the DriverConfig defaults when the file or its section is missing or
 * unreadable. Writing replaces only that one section, so the rest of the file stays as it was.
 * Errors in either direction are logged and never thrown.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALVAFEN;
using GALVAFEN.DataMode;
using GALVAFEN.Utils;
using ValrevioWpfCommon;

namespace ALVR
{
    /// <summary>
    /// The settings that the SteamVR streaming driver reads from the "driver_alvr_server" section of its
    /// default.vrsettings.
    /// </summary>
    public class DriverConfig
    {
        public int listenPort { get; set; } = 9944;
        public int controlListenPort { get; set; } = 9944;
        public int ReceiveDataPort { get; set; } = 14058;
        public int ReceiveAudioPort { get; set; } = 6124;
        public int ZmqPort { get; set; } = 15420;
        public bool supportGpuEncoder { get; set; } = true;
        public int audioChannels { get; set; } = 2;
        public int renderWidth { get; set; } = 2880;
        public int renderHeight { get; set; } = 1440;
        public string lastDeviceType { get; set; }
        public string lastDeviceChannel { get; set; }
        public int netDelay { get; set; }
        public int netBandWidth { get; set; }
    }

    /// <summary>
    /// Loads the streaming driver's settings and writes them back whenever the app changes them.
    /// </summary>
    public class ServerConfig
    {
        const string Section = "driver_alvr_server";

        private static ServerConfig m_Instance;

        /// <summary>
        /// Created on first read from ConfigFile and then reused; Load always returns an object, so
        /// callers need no null check.
        /// </summary>
        public static ServerConfig Instance => m_Instance ?? (m_Instance = Load(ConfigFile));

        public static string ConfigFile => Path.Combine(CommonFun.GetDriverPathALVR(), "resources", "settings", "default.vrsettings");

        private string m_File;

        public DriverConfig DriverConfig { get; private set; } = new DriverConfig();

        /// <summary>
        /// The equipment channel of the last wired or wireless connection, 0 before the first one.
        /// </summary>
        public int LastConnectedDeviceChannel { get; set; }

        public static ServerConfig Load(string file)
        {
            var config = new ServerConfig { m_File = file };
            try
            {
                if (File.Exists(file))
                {
                    // Indexing a missing key yields null instead of throwing, and the check below
                    // turns that into keeping the defaults.
                    var section = JObject.Parse(File.ReadAllText(file))[Section];
                    if (section != null)
                    {
                        // Json.NET builds a fresh DriverConfig, so keys missing from the section
                        // keep their initial values: a section holding only renderWidth 1920 gives
                        // renderWidth 1920 with listenPort still 9944.
                        config.DriverConfig = section.ToObject<DriverConfig>();
                    }
                }
            }
            catch (Exception ex)
            {
                // A malformed file ends up here, and the config with default values built above is
                // returned.
                LogHelper.WriteLog("ServerConfig.Load " + file, ex);
            }
            return config;
        }

        /// <summary>
        /// The device that connects, with the stream resolution that suits it.
        /// </summary>
        public void Save(EWifiRemoteDevType devType, string channel)
        {
            // The resolution comes from DevSolution for this device type and overwrites any render
            // size read from the file.
            var resolution = DevSolution.GetSolutionHeigt(devType);
            DriverConfig.renderWidth = resolution.whith;
            DriverConfig.renderHeight = resolution.height;
            DriverConfig.lastDeviceType = devType.ToString();
            DriverConfig.lastDeviceChannel = channel;
            Write();
        }

        public void SaveNetPerformance(NetPerformanceItem item)
        {
            DriverConfig.netDelay = item.NetDelay;
            DriverConfig.netBandWidth = item.NetBandWidth;
            Write();
        }

        /// <summary>
        /// The number of audio channels the headset plays.
        /// </summary>
        public void SetNumberChannel(int channel)
        {
            DriverConfig.audioChannels = channel;
            Write();
        }

        private void Write()
        {
            try
            {
                // The file is read again here so that sections other than Section survive the
                // write; a file that no longer parses throws before anything is written, and the
                // catch leaves it unchanged.
                JObject root = File.Exists(m_File) ? JObject.Parse(File.ReadAllText(m_File)) : new JObject();
                root[Section] = JObject.FromObject(DriverConfig);
                // Creates the settings folder when it is missing and does nothing when it exists.
                Directory.CreateDirectory(Path.GetDirectoryName(m_File));
                File.WriteAllText(m_File, root.ToString(Formatting.Indented));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ServerConfig.Write " + m_File, ex);
            }
        }
    }
}
