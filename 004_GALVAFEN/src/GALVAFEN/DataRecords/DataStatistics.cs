using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using Newtonsoft.Json;
using DravoRix;
using GALVAFEN.CoreFiles;
using GALVAFEN.DataRecords.SaveInfo;
using GALVAFEN.Properties;
using GALVAFEN.Utils;
using ValrevioWpfCommon;

namespace GALVAFEN.DataRecords
{
    /// <summary>
    /// The usage-statistics store: each record is one JSON file in the folder of its ButtonTypes number,
    /// which MimeVo uploads when the app exits.
    /// </summary>
    public class DataStatistics
    {
        public static DataStatistics Instance { get; } = new DataStatistics();

        public static JsonSerializerSettings SerializerSettings { get; } = new JsonSerializerSettings { Formatting = Formatting.Indented };

        /// <summary>
        /// The folder that MimeVo reads.
        /// </summary>
        public static string RootFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GALVAFEN_For_Sonic", "TongjiV2");

        private readonly string m_OpenTime = CommonFun.GetNowFullString();

        /// <summary>
        /// The id of this run of the app: the Unix time in seconds followed by the MAC address without
        /// colons.
        /// </summary>
        public string StatisticsTotalId { get; }

        /// <summary>
        /// The id of this installation, made once and kept beside the app's other files.
        /// </summary>
        public string UserId { get; }

        public NetworkEnvironmentInfo NetworkEnvironment { get; } = new NetworkEnvironmentInfo();

        public NoloHardwareInfo ValrevioHareware { get; } = new NoloHardwareInfo();

        private DataStatistics()
        {
            long seconds = (DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, 0).Ticks) / 10000000;
            StatisticsTotalId = string.Format("{0}{1}", seconds, CommonFun.GetMacAddr().Replace(":", ""));
            UserId = LoadUserId();
        }

        private static string LoadUserId()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CommonHelper.ExeName, "userid.txt");
            try
            {
                if (File.Exists(file))
                {
                    string id = File.ReadAllText(file).Trim();
                    if (id.Length > 0)
                    {
                        return id;
                    }
                }
                string newId = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, newId);
                return newId;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("LoadUserId", ex);
                return Guid.NewGuid().ToString("N");
            }
        }

        /// <summary>
        /// The folder of a record type, &lt;LocalApplicationData&gt;/GALVAFEN_For_Sonic/TongjiV2/&lt;number&gt;/,
        /// created when missing.
        /// </summary>
        public string InitFolder(ButtonTypes type)
        {
            string folder = Path.Combine(RootFolder, ((int)type).ToString()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes one whole file; a failure is logged.
        /// </summary>
        public static void WriteContentToFile(string path, string content)
        {
            try
            {
                File.WriteAllText(path, content);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WriteContentToFile " + path, ex);
            }
        }

        private void Save(ButtonTypes type, object record)
        {
            string name = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".json";
            WriteContentToFile(Path.Combine(InitFolder(type), name), JsonConvert.SerializeObject(record, SerializerSettings));
        }

        /// <summary>
        /// A click record, in the folder of its buttontype.
        /// </summary>
        public void SaveBase(ClickBase record)
        {
            if (record != null)
            {
                Save((ButtonTypes)record.buttontype, record);
            }
        }

        /// <summary>
        /// The outcome of a connect: status 1 connected, 0 failed with the reason.
        /// </summary>
        public void SaveConnect(ClickConnect record, int status, string reason = null)
        {
            if (record == null)
            {
                return;
            }
            record.connectstatus = status.ToString();
            record.errormsg = reason;
            Save(ButtonTypes.connect, record);
        }

        /// <summary>
        /// The PC the app runs on, written at start-up.
        /// </summary>
        public void SavePcInfo()
        {
            var info = new PcInfo
            {
                totalid = StatisticsTotalId,
                userid = UserId,
                macip = CommonFun.GetMacAddr(),
                opentime = m_OpenTime,
                galvafenversion = TheApp.AppVersion(),
            };
            try
            {
                info.ipaddr = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString();
                using (var cpu = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
                {
                    info.cpu = (cpu?.GetValue("ProcessorNameString") as string)?.Trim();
                }
                using (var searcher = new ManagementObjectSearcher("select TotalPhysicalMemory, PCSystemType from Win32_ComputerSystem"))
                {
                    foreach (ManagementObject item in searcher.Get())
                    {
                        info.memory = (Convert.ToUInt64(item["TotalPhysicalMemory"]) / (1024 * 1024)) + "MB";
                        info.pctype = Convert.ToInt32(item["PCSystemType"]);
                    }
                }
                var cards = CommonHelper.GetManagementObject();
                if (cards.Count > 0)
                {
                    info.graphicscardtype1 = cards[0].Name;
                    info.graphicscardnumber1 = cards[0].DriverVersion;
                    info.graphicscardbrand1 = cards[0].Description;
                }
                if (cards.Count > 1)
                {
                    info.graphicscardtype2 = cards[1].Name;
                    info.graphicscardnumber2 = cards[1].DriverVersion;
                    info.graphicscardbrand2 = cards[1].Description;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SavePcInfo", ex);
            }
            Save(ButtonTypes.pcreport, info);
        }

        /// <summary>
        /// The user's settings, written when the app exits.
        /// </summary>
        public void UserSettingStatistic()
        {
            var settings = Settings.Default;
            var info = new UserSettingInfo
            {
                totalid = StatisticsTotalId,
                userid = UserId,
                macip = CommonFun.GetMacAddr(),
                opentime = m_OpenTime,
                closetime = CommonFun.GetNowFullString(),
                buttontype = (int)ButtonTypes.usersetting,
                language = settings.Language,
                closegalvafentype = settings.AppCloseType == "Close" ? 0 : 1,
                definition = settings.RenderIndex.ToString(),
                encodeBitrateInMBits = settings.bitrate.ToString(),
                enablesound = settings.SetAudio ? 1 : 0,
                basedistance = SteamVRSettingManager.Instance.BaseDistance,
                basewaring = SteamVRSettingManager.Instance.baseWaring ? 1 : 0,
                bppgun = SteamVRSettingManager.Instance.bUsePPGun ? 1 : 0,
                bNoloModel = SteamVRSettingManager.Instance.bUseValrevioModel ? 1 : 0,
            };
            Save(ButtonTypes.usersetting, info);
        }
    }
}
