/*
 * Static helpers for a Windows desktop VR client. They cover the SteamVR app list, encoder and
 * graphics-card JSON files under a per-user folder, process control, port discovery through
 * netstat and netsh, network gateway and MAC lookup, and a one-shot ad query. Most results are
 * cached in static fields on first use. ReadLocalApp, GetManagementObject, GetRootGraphicsCards,
 * GetDisablePortRanges and SupportGpuEncoder reuse that data on later calls; ReadLocalAppaddCinema
 * also builds on the cached app list. Port work runs in a fixed order: GetDisablePortRanges and
 * GetPortUseInfos collect what is excluded or taken, then GetEnabledPort or GetEnabledAlvrPort
 * walk upward from a start port and record each port they hand out. Calls into cli run inside try
 * blocks, so a failing or unset cli yields fallback values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using Newtonsoft.Json;
using GALVAFEN.Common;
using GALVAFEN.CoreFiles;
using GALVAFEN.DataMode;
using GALVAFEN.Model;
using GALVAFEN.Properties;
using DravoRix;
using ValrevioWpfCommon;

namespace GALVAFEN
{
    public class CommonHelper
    {
        public const int WariningNetBandWidth = 1000;
        public const int PerfectNetBandWidth = 2000;
        public const int PerfectNetDelay = 15;
        public const int DetectNetBandWidthTime = 6;
        public const int DetectNetDelayTime = 5;

        /// <summary>
        /// Folder name under LocalApplicationData that holds every per-user file written here:
        /// Graphicscard.json, EncoderConfig.json, networkperformance.json and the NotTip folder.
        /// </summary>
        public static string ExeName { get; } = "BeldeRix";

        /// <summary>
        /// Win32 ARP lookup used by GetMacAddress; it returns 0 on success and fills macAddress
        /// with up to macAddressLength bytes.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        public static extern int SendARP(uint destIP, uint srcIP, [Out] byte[] macAddress, ref uint macAddressLength);

        /// <summary>
        /// Win32 route lookup used by GetGatewayForDestination; a nonzero return is an error code,
        /// which the caller turns into a Win32Exception.
        /// </summary>
        [DllImport("iphlpapi.dll", CharSet = CharSet.Auto)]
        private static extern int GetBestInterface(uint destAddr, out uint bestIfIndex);

        public static bool DisableAdb = false;

        //显卡赋值  判断是否是核显卡和独立显卡
        public static PchGraphicsCardsInfoItem CurrentGraphics = null;  //得到一个显卡对象

        /// <summary>
        /// Shared by StartVRGameURL and StartSteamVR, so their log lines carry one increasing
        /// attempt number across both methods.
        /// </summary>
        static int m_StartSteamTimes;

        /// <summary>
        /// Cache filled by ReadLocalApp. Once it is non-null the manifest file is not read again
        /// for the rest of the process.
        /// </summary>
        public static List<ApplicationsItem> steamapps = null;

        /// <summary>
        /// Readonly, so the NetPerformanceItems property always exposes this same list instance.
        /// LoadNetPerformanceItems refills it in place, and callers holding the property value see
        /// the new contents.
        /// </summary>
        private static readonly List<NetPerformanceItem> m_NetPerformanceItems = new List<NetPerformanceItem>();


        public static List<NetPerformanceItem> NetPerformanceItems => m_NetPerformanceItems;

        /// <summary>
        /// 读取SteamVR 的steamapps.vrmanifest配置
        /// </summary>
        /// <returns></returns>
        private static List<ApplicationsItem> ReadLocalApp()
        {
            // Cache hit: a previous successful parse is returned as is, including the added
            // SteamVR entry and the sort order.
            if (steamapps != null)
            {
                return steamapps;
            }
            // No Steam install path means there is no manifest to read; the cache stays null, so a
            // later call tries again.
            var steamPath = CommonFun.GetSteamPath();
            if (string.IsNullOrEmpty(steamPath))
            {
                return null;
            }

            var file = Path.Combine(steamPath, "config", "steamapps.vrmanifest");
            if (File.Exists(file))
            {
                #region 如果 appconfig.json 不存在则创建

                try
                {
                    // The manifest path is written into appconfig.json under "manifest_paths" only
                    // when that file is missing; an existing appconfig.json is never changed. Any
                    // failure here is swallowed, so reading the manifest still goes ahead.
                    var appconfigfile = Path.Combine(CommonFun.GetSteamPath(), "config", "appconfig.json");
                    if (!File.Exists(appconfigfile))
                    {
                        var v = new Dictionary<string, List<string>> { { "manifest_paths", new List<string> { file } } };
                        var vrcontent = JsonConvert.SerializeObject(v, Formatting.Indented);
                        LogHelper.Loginfo.Info("修复 " + appconfigfile + " ,内容为:" + vrcontent);
                        File.WriteAllText(appconfigfile, vrcontent);
                        LogHelper.Loginfo.Info("修复 " + appconfigfile + " 成功");
                    }
                }
                catch (Exception)
                {
                    // ignored
                }

                #endregion

                try
                {
                    var str = File.ReadAllText(file);
                    // A JSON error, or an entry without strings or en_us reaching the name check
                    // below, throws into the catch. steamapps then stays null, the method returns
                    // null and the next call retries.
                    var root = (Root)JsonConvert.DeserializeObject(str, typeof(Root));
                    var apps = root.applications;
                    if (apps != null)
                    {
                        // A SteamVR launcher entry is added only when no entry carries that exact
                        // English name, so repeated parses never add it twice.
                        if (apps.Where(m => m.strings.en_us.name == "SteamVR").Count() == 0)
                        {
                            apps.Add(new ApplicationsItem
                            {
                                image_path =
                                    "https://steamcdn-a.akamaihd.net/steam/apps/250820/header.jpg",
                                app_key = "steam.app.250820",
                                url = "steam://launch/250820/VR",
                                strings = new Strings
                                {
                                    en_us = new En_us
                                    {
                                        name = "SteamVR"
                                    }
                                },
                                launch_type = "url"
                            });
                        }

                        // Sorting by English name gives a stable, alphabetical list; the sorted
                        // copy, not the parsed list, becomes the cache.
                        steamapps = apps.OrderBy(x => x.strings.en_us.name).ToList();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog("读取steamapps.vrmanifest出现错误", e);
                }

                // Also reached when "applications" is missing, in which case steamapps is
                // unchanged (null on a first call).
                return steamapps;
            }

            return null;
        }

        /// <summary>
        /// Runs the blocking file read on a pool thread. Both ReadLocalApp paths share the same
        /// unguarded steamapps cache.
        /// </summary>
        public static async Task<List<ApplicationsItem>> ReadLocalAppAsync()
        {
            return await Task.Run(() => ReadLocalApp());
        }
        /// <summary>
        /// Built once by ReadLocalAppaddCinema; later changes to steamapps are not reflected in it.
        /// </summary>
        public static List<ApplicationsItem> local_addcinema = null;
        public static string ReadLocalAppaddCinema()
        {
            if (local_addcinema != null)
            {
                // Each call re-serializes the cached list, so callers get a fresh JSON string but
                // the same content.
                return JsonConvert.SerializeObject(local_addcinema);
            }
            // If no app list can be read at the first call, the cache holds only the cinema entry
            // and keeps it that way, because later calls return before reaching this line.
            var local = ReadLocalApp();
            var json = new ApplicationsItem
            {
                image_path = "http://img.vrhub.example/image/cinema.png"
                ,
                app_key = "nolo.app.1"
                ,
                url = AppDomain.CurrentDomain.BaseDirectory + "video\\NOLO.exe"
                ,
                binary_path_windows = ""
                ,
                strings = new Strings
                {
                    en_us = new En_us { name = "VR Cinema" }
                },
                launch_type = "url"
                ,
                working_directory = ""
            };
            // The cinema entry is always first, followed by the local apps in their sorted order.
            local_addcinema = new List<ApplicationsItem>();
            local_addcinema.Add(json);
            if (local != null)
            {
                for (var i = 0; i < local.Count; i++)
                {
                    local_addcinema.Add(local[i]);
                }
            }
            return JsonConvert.SerializeObject(local_addcinema);
        }

        /// <summary>
        /// Maps a device type to a display name by checking the five listed EDevType values in
        /// turn.
        /// </summary>
        public static string GetDeviceName(EDevType edt)
        {
            if (edt == EDevType.ePSVRDevice)
            {
                return "PSVR";
            }

            if (edt == EDevType.eUSBDevice)
            {
                return "华为VR2";
            }

            if (edt == EDevType.eGalvorioGlass)
            {
                return "有线HuaweiGlass";
            }

            if (edt == EDevType.eSonic)
            {
                return "有线Sonic";
            }

            if (edt == EDevType.eCMCCCM1)
            {
                return "有线CMCCCM1";
            }

            // Any type not listed above returns the same name as eUSBDevice.
            return "华为VR2";
        }
        public static EquipmentTypes GetEquipmentTypes(EDevType edt)
        {
            if (edt == EDevType.ePSVRDevice)
            {
                return EquipmentTypes.PSVR;
            }

            if (edt == EDevType.eUSBDevice)
            {
                return EquipmentTypes.VR2;
            }

            if (edt == EDevType.eGalvorioGlass)
            {
                return EquipmentTypes.YouxianVRGlass;
            }

            if (edt == EDevType.eSonic)
            {
                return EquipmentTypes.YouxianSonic;
            }

            if (edt == EDevType.eCMCCCM1)
            {
                return EquipmentTypes.YouxianCMCCCM1;
            }

            // Any other type falls back to YouxianVRGlass.
            return EquipmentTypes.YouxianVRGlass;
        }

        /// <summary>
        /// Native bridge used by GetWifiType, SupportGpuEncoder and SupportNetVersion. Each of
        /// those catches the exception thrown while it is unset and returns its own fallback.
        /// </summary>
        public static ValrevioInterfaceCLI cli { set; get; }

        /// <summary>
        /// 根据进程名结束进程
        /// </summary>
        /// <param name="processName"></param>
        public static void StopProcessByName(string processName)
        {
            // Compares ProcessName exactly and case-sensitively, and ProcessName has no ".exe"
            // suffix. Every matching instance is killed, and kill failures such as access denied
            // or an already exited process are ignored.
            foreach (var p in Process.GetProcesses())
            {
                if (p.ProcessName == processName)
                {
                    try
                    {
                        p.Kill();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 根据进程ID结束进程
        /// </summary>
        /// <param name="pid"></param>
        public static void StopProcessById(int pid)
        {
            try
            {
                // GetProcessById throws ArgumentException when no process has that id, and that is
                // logged by the catch below rather than rethrown.
                Process p = Process.GetProcessById(pid);
                if (p != null)
                {
                    p.Kill();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logerror.Error($"结束进程{pid}失败", ex);
            }
        }

        public static void StopvideoDirect()
        {
            StopProcessByName("videoDirect");
        }

        /// <summary>
        /// Cache for GetManagementObject, kept for the life of the process.
        /// </summary>
        private static List<XianKaInfo> MOCollection = null;
        public static List<XianKaInfo> GetManagementObject()
        {
            LogHelper.Loginfo.Info("开始获取信息CommonHelper.GetManagementObject()");
            if (MOCollection != null)
            {
                LogHelper.Loginfo.Info("已经存在MOCollection 直接返回");
                return MOCollection;
            }
            LogHelper.Loginfo.Info("不存在MOCollection 重新查找赋值");
            // The list is cached only once the query has completed, so a failed query is tried
            // again on the next call.
            var list = new List<XianKaInfo>();
            // WMI query over Win32_VideoController that yields one XianKaInfo per controller.
            // Exceptions from the query are not caught here and reach the caller.
            using (ManagementObjectSearcher searcher =
            new ManagementObjectSearcher("select * from Win32_VideoController"))
            {
                using (ManagementObjectCollection collection = searcher.Get())
                {
                    foreach (ManagementObject item in collection)
                    {
                        XianKaInfo D3DInfoitem = new XianKaInfo();

                        // The "as string" casts leave a field null when WMI reports no value for
                        // it.
                        D3DInfoitem.Name = (item["Name"] as string);                   //得到显示卡的名称

                        D3DInfoitem.Description = (item["Description"] as string);    //得到关于显示芯片的说明

                        D3DInfoitem.DriverVersion = (item["DriverVersion"] as string);    //得到显示驱动版本号

                        list.Add(D3DInfoitem);

                    }

                }
            }
            MOCollection = list;
            return MOCollection;
        }

        /// <summary>
        /// Cache shared by all callers of GetRootGraphicsCards; refresh=true forces it to be
        /// rebuilt from the file.
        /// </summary>
        public static RootGraphicsCards RGC = null;
        /// <summary>
        /// Serializes the file copy and parse in GetRootGraphicsCards, so two threads cannot copy
        /// over the same JSON file at once.
        /// </summary>
        public static Mutex m = new Mutex();
        /// <summary>
        /// 读取`Graphicscard.json`
        /// </summary>
        /// <param name="refresh"></param>
        /// <returns></returns>
        public static RootGraphicsCards GetRootGraphicsCards(bool refresh = false)
        {
            // Cache hits return without taking the mutex and without re-sorting.
            if (RGC != null && !refresh)
            {
                return RGC;
            }
            m.WaitOne();
            try
            {
                // The working copy lives under LocalApplicationData\ExeName; the pristine copy is
                // read from the relative path Assets\Graphicscard.json, which is resolved against
                // the current directory.
                string config_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        CommonHelper.ExeName);

                string filepathname = Path.Combine(config_path, "Graphicscard.json");
                //遍历读出来的Json文件
                #region

                if (!Directory.Exists(config_path))
                {
                    Directory.CreateDirectory(config_path);
                }

                // First run seeds the per-user copy from the bundled asset; File.Copy without
                // overwrite is used here because the target is known to be absent.
                if (!File.Exists(filepathname))
                {
                    File.Copy(@"Assets\Graphicscard.json", filepathname);
                }
                try
                {
                    string strReadJson = File.ReadAllText(filepathname);
                    // An empty per-user file is treated as corrupt and replaced by the asset
                    // before parsing.
                    if (string.IsNullOrEmpty(strReadJson))
                    {
                        File.Copy(@"Assets\Graphicscard.json", filepathname, true);
                        strReadJson = File.ReadAllText(filepathname);
                    }
                    RGC = (RootGraphicsCards)JsonConvert.DeserializeObject(strReadJson, typeof(RootGraphicsCards));
                }
                catch (Exception e)
                {
                    // On a parse failure the per-user file is overwritten with the asset and
                    // parsed again. An exception from this second attempt is not caught, but the
                    // finally still releases the mutex.
                    File.Copy(@"Assets\Graphicscard.json", filepathname, true);
                    RGC = (RootGraphicsCards)JsonConvert.DeserializeObject(File.ReadAllText(filepathname), typeof(RootGraphicsCards));
                    LogHelper.WriteLog("读取本地显卡文件转换成对象出现问题,拷贝新文件再转换", e);
                }
            }
            finally
            {
                // Released in finally so a failing copy or parse cannot leave the mutex held and
                // block later callers.
                m.ReleaseMutex();
            }

            #endregion
            //按照显卡字符长度降序
            RGC.pchGraphicsCardsInfo.Sort((p1, p2) =>
                {
                    // Descending by identifier length, so a 10-character graphicscardnumber sorts
                    // before a 6-character one. Code scanning the list in order therefore meets
                    // longer, more specific identifiers first. The sort mutates the cached list in
                    // place.
                    return p2.graphicscardnumber.Length.CompareTo(p1.graphicscardnumber.Length);
                }
            );
            return RGC;
        }

        public static bool checkHisuite()
        {
            // Looks only in the 32-bit (WOW6432Node) uninstall area of HKLM; a missing key returns
            // false.
            RegistryKey installed_versions = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Hi Suite");
            if (installed_versions != null)
            {
                string hisuiteVersion = installed_versions.GetValue("DisplayVersion").ToString().Replace(" ", "");
                if (Convert.ToInt32(hisuiteVersion.Substring(0, hisuiteVersion.IndexOf("."))) >= 10)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Single instance shared by both writers. WriteEncoderConfigForSonic decides whether to
        /// skip a write by comparing this in-memory state, not the file, so whichever writer ran
        /// last determines that comparison.
        /// </summary>
        static EncoderConfig ec = new EncoderConfig();


        /// <summary>
        /// 写编码配置到文件
        /// </summary>
        /// <param name="fix"></param>
        /// <param name="bitrate"></param>
        public static void WriteEncoderConfig(int fix, int bitrate, bool isyouxian = false)
        {
            try
            {
                // Path is built with "/" separators, which Windows accepts alongside the
                // backslashes from GetFolderPath.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + CommonHelper.ExeName + "/";
                if (!System.IO.Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                //是编码mode
                if (fix == 5)
                {
                    // fix == 5 selects fixed-bitrate mode, with bitrate given in Mbps: bitrate 30
                    // gives 30,000,000 for both average and max.
                    ec.fixedvalue = 1;
                    ec.averageBitRate = bitrate * 1000000;
                    ec.maxBitRate = bitrate * 1000000;
                }
                else
                {
                    // Every other fix value uses variable mode at 10,000,000 bps.
                    ec.fixedvalue = 0;
                    ec.averageBitRate = 10000000;
                    ec.maxBitRate = 10000000;
                }
                // Overrides the branch above for fix 0 on the isyouxian path: fixed mode at
                // 40,000,000 bps. The single & evaluates both operands but gives the same result
                // as &&.
                if (fix == 0 & isyouxian)
                {
                    ec.fixedvalue = 1;
                    ec.averageBitRate = 40000000;
                    ec.maxBitRate = 40000000;
                }
                // These three fields are reset on every call, so a previous isyouxian call does
                // not leak its 700 into a later plain call.
                ec.encoderRCMode = 0;
                ec.gopLength = 0;
                ec.idrPeriod = 0;
                if (isyouxian)
                {
                    ec.gopLength = 700;
                    ec.idrPeriod = 700;
                    // Halves the average only on the isyouxian path. fix 0 then ends at max
                    // 40,000,000 and average 20,000,000; fix 5 with bitrate 30 ends at max
                    // 30,000,000 and average 15,000,000.
                    ec.averageBitRate = ec.maxBitRate / 2;
                }
                string json = JsonConvert.SerializeObject(ec);
                if (System.IO.File.Exists(path + "EncoderConfig.json"))
                {
                    System.IO.File.Delete(path + "EncoderConfig.json");
                }
                // Delete followed by AppendAllText amounts to replacing the file with exactly this
                // JSON.
                System.IO.File.AppendAllText(path + "EncoderConfig.json", json);
            }
            catch (Exception err)
            {
                LogHelper.WriteLog("EncoderConfig", err);
            }
        }
        public static void WriteEncoderConfigForSonic(int fix, int bitrate)
        {
            try
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + CommonHelper.ExeName + "/";
                if (!System.IO.Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // With no file on disk the requested settings are always computed and written,
                // whatever ec already holds.
                if (!System.IO.File.Exists(path + "EncoderConfig.json"))
                {
                    //是编码mode
                    if (fix == 5)
                    {
                        // Only fixedvalue and the two bitrates are set here; encoderRCMode,
                        // gopLength and idrPeriod keep whatever the last WriteEncoderConfig call
                        // left in ec.
                        ec.fixedvalue = 1;
                        ec.averageBitRate = bitrate * 1000000;
                        ec.maxBitRate = bitrate * 1000000;
                    }
                    else
                    {
                        ec.fixedvalue = 0;
                        ec.averageBitRate = 10000000;
                        ec.maxBitRate = 10000000;
                    }
                }
                else
                {
                    //是编码mode
                    if (fix == 5)
                    {
                        // Skips the write when ec already holds this fixed average. After an
                        // isyouxian WriteEncoderConfig(5, 20) the average is 10,000,000, so a
                        // later call here with (5, 20) sees a mismatch and rewrites.
                        if (ec.fixedvalue == 1 && ec.averageBitRate == bitrate * 1000000)
                        {
                            return;
                        }
                        ec.fixedvalue = 1;
                        ec.averageBitRate = bitrate * 1000000;
                        ec.maxBitRate = bitrate * 1000000;
                    }
                    else
                    {
                        // Variable mode is skipped whenever ec is already variable, whatever its
                        // bitrates are.
                        if (ec.fixedvalue == 0)
                        {
                            return;
                        }
                        ec.fixedvalue = 0;
                        ec.averageBitRate = 10000000;
                        ec.maxBitRate = 10000000;
                    }
                }
                string json = JsonConvert.SerializeObject(ec);
                if (System.IO.File.Exists(path + "EncoderConfig.json"))
                {
                    System.IO.File.Delete(path + "EncoderConfig.json");
                }
                System.IO.File.AppendAllText(path + "EncoderConfig.json", json);
            }
            catch (Exception err)
            {
                LogHelper.WriteLog("EncoderConfig", err);
            }
        }

        /// <summary>
        /// 读编码配置
        /// </summary>
        /// <returns></returns>
        public static EncoderConfig ReadEncoderConfig()
        {
            try
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + CommonHelper.ExeName + "/EncoderConfig.json";
                if (System.IO.File.Exists(path))
                {
                    // Returns null when the file is missing, and also when reading or parsing
                    // fails, after logging.
                    return JsonConvert.DeserializeObject<EncoderConfig>(File.ReadAllText(path));
                }
            }
            catch (Exception err)
            {
                LogHelper.Logerror.Error("读取EncoderConfig失败", err);
            }
            return null;
        }
        /// <summary>
        /// One-shot guard for ShowAd; it is set before the request, so even a failed query is not
        /// repeated in the same process.
        /// </summary>
        public static bool isShowAd = false;
        /// <summary>
        /// Posts client info to the ad service and picks the first ad that is neither dismissed
        /// locally nor outside its online/offline window. Its picture is downloaded into
        /// NotTip\{id}.jpg when not already there, and the ad is returned. Null means already run,
        /// nothing to show, or a failure anywhere, including the download.
        /// </summary>
        public static NHGalvaFenSMS ShowAd()
        {
            //查询次数
            int total = 8;
            if (isShowAd)
            {
                return null;
            }
            #region
            // Set before any network work, so a second caller arriving while this one is in flight
            // also gets null.
            isShowAd = true;
            //1.先查询配置，拿到要怎么显示广告
            try
            {
                // The body is JSON even though the content type below is form-urlencoded; the
                // service receives the raw JSON bytes.
                string content = JsonConvert.SerializeObject(new ClientInfo
                {
                    channel = TheApp.AppVersionChanel(),
                    language = Settings.Default.Language,
                    nhversion = "2",
                    useid = "0"
                });
                HttpWebRequest httpWebRequest = null;
                LogHelper.Loginfo.Info(string.Format("查询广告 1/{0} 请求 https://appservices.vrhub.example/home/HomeService/queryHomeSMSInfos", total));
                httpWebRequest = WebRequest.Create(new System.Uri("https://appservices.vrhub.example/home/HomeService/queryHomeSMSInfos")) as HttpWebRequest;
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                using (System.IO.Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    byte[] bytes = new UTF8Encoding().GetBytes(content);
                    requestStream.Write(bytes, 0, bytes.Length);
                }
                //发送POST数据请求服务器 
                //获取服务器返回信息 
                string responseText = string.Empty;

                using (HttpWebResponse Response = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    using (var coming = Response.GetResponseStream())
                    {
                        using (var streamReader = new System.IO.StreamReader(
                coming, System.Text.Encoding.UTF8))
                        {
                            responseText = streamReader.ReadToEnd();
                        }
                    }
                }
                // The "n/total" prefixes only number the log steps; total is a fixed 8 and does
                // not affect the logic.
                LogHelper.Loginfo.Info(string.Format("查询广告 2/{0} 返回的数据是{1}", total, responseText));
                //已存在的
                AdMsg msg = (AdMsg)JsonConvert.DeserializeObject(responseText, typeof(AdMsg));

                NHGalvaFenSMS adnow = null;
                //查询本地的广语ID

                string filePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + CommonHelper.ExeName + "/NotTip/nottipid.txt";
                // Dismissed ad ids are stored in one text file joined by '-'. A missing or
                // unreadable file leaves this empty, and Split then yields a single empty string,
                // so only an ad with an empty id counts as dismissed.
                string strId = "";
                if (System.IO.File.Exists(filePath))
                {
                    try
                    {
                        //文本文件里面只有一个内容
                        strId = File.ReadAllText(filePath);
                    }
                    catch (Exception error)
                    {
                        LogHelper.WriteLog("未能打开本地存储的不在提醒ID", error);
                    }
                }

                string[] strs = strId.Split('-');
                LogHelper.Loginfo.Info(string.Format("查询广告 3/{0} 从文件中读取到的不再显示的广告id{1}", total, strId));
                // Walks the ads in server order and stops at the first eligible one; later
                // eligible ads are ignored.
                for (int i = 0; i < msg.NHGalvaFenSMS.Count(); i++)
                {
                    bool isExist = false;
                    for (int j = 0; j < strs.Length; j++)
                    {
                        if (msg.NHGalvaFenSMS[i].id == strs[j])
                        {
                            isExist = true;
                            break;
                        }
                    }

                    if (!isExist)//如果不存在于这里的
                    {
                        //查上线时间小于，过线时间大于
                        if (ConvertStringToDateTime(msg.NHGalvaFenSMS[i].onlinetime.ToString()) < DateTime.Now)
                        {
                            // Both bounds are strict: an ad is shown only when onlinetime < now <
                            // offlinetime, with the timestamps read as milliseconds by
                            // ConvertStringToDateTime.
                            if (DateTime.Now < ConvertStringToDateTime(msg.NHGalvaFenSMS[i].offlinetime.ToString()))
                            {
                                adnow = msg.NHGalvaFenSMS[i];
                                break;
                            }
                        }
                    }
                }
                LogHelper.Loginfo.Info(string.Format("查询广告 4/{0} 需要显示的广告adnow==null = {1}", total, (adnow == null)));
                if (adnow == null)
                {
                    return null;
                }
                //判断文件夹是否存在
                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + CommonHelper.ExeName + "/NotTip";
                if (!System.IO.Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                try
                {  //判断文件夹是否存在同名图片
                    // An existing file of that name counts as already downloaded, so the image is
                    // fetched at most once per ad id.
                    if (!System.IO.File.Exists(path + "/" + adnow.id + ".jpg"))
                    {
                        //下载存档
                        LogHelper.Loginfo.Info(string.Format("查询广告 5/{0} 下载广告图片{1}", total, adnow.picurl));
                        // System.Drawing decodes the response and saves it to the .jpg path; a
                        // failed request or decode returns null through the catch below, so no ad
                        // is shown without its picture.
                        using (var response = ((System.Net.HttpWebRequest)System.Net.WebRequest.Create(adnow.picurl)).GetResponse())
                        using (var bitmap = System.Drawing.Image.FromStream(response.GetResponseStream()))
                        {
                            bitmap.Save(path + "/" + adnow.id + ".jpg");
                        }
                    }
                    else
                    {
                        LogHelper.Loginfo.Info(string.Format("查询广告 5/{0} 广告图片已经下载到本地，不需要再次下载", total));
                    }
                }
                catch (Exception error)
                {
                    LogHelper.Loginfo.Info(string.Format("查询广告 6/{0} 下载广告图片出错：{1}", total, error.ToString()));
                    LogHelper.WriteLog(string.Format("查询广告 6/{0} 下载广告图片出错：{1}", total, error.ToString()), error);
                    return null;
                }
                return adnow;
            }
            catch (Exception error)
            {
                LogHelper.Loginfo.Info(string.Format("查询广告 7/{0} 异步显示广告出现错误:{1} ", total, error.ToString()));
                LogHelper.WriteLog(string.Format("查询广告 7/{0} 异步显示广告出现错误 ", total), error);
                return null;
            }
            finally
            {
                // Runs on every path, including the early null returns inside the try.
                LogHelper.Loginfo.Info(string.Format("查询广告 8/{0} 结束  ", total));
            }
            #endregion
        }
        /// <summary>
        /// Converts a millisecond Unix timestamp string to local time. Appending "0000" multiplies
        /// by 10,000 and turns milliseconds into 100-ns ticks: "5" becomes 50,000 ticks, which is 5
        /// ms after the epoch. A non-numeric or fractional string makes long.Parse throw.
        /// </summary>
        public static DateTime ConvertStringToDateTime(string timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)); // 当地时区
            long lTime = long.Parse(timeStamp + "0000");
            TimeSpan toNow = new TimeSpan(lTime); //换为年月日
            return dtStart.Add(toNow);
        }
        /// <summary>
        /// 判断该机器为台式机
        /// </summary>
        /// <returns></returns>
        public static bool IsDeskTop()
        {
            var query = new System.Management.ManagementClass("Win32_SystemEnclosure");
            // Returns true if any enclosure instance lists chassis type 3 among its ChassisTypes;
            // no other type counts.
            foreach (System.Management.ManagementObject item in query.GetInstances())
            {
                foreach (var wAntype in (ushort[])item["ChassisTypes"])
                {
                    switch (wAntype)
                    {
                        case 03: return true;    // Desktop
                    }
                }
            }
            return false;
        }

        public static void StopMimeVo()
        {
            StopProcessByName("MimeVo");
        }

        public static void StartPsvrMoniter()
        {
            // Does nothing when CommonFun reports the code environment.
            if (CommonFun.IsCodeEnviroment())
            {
                return;
            }

            bool bStrt = false;
            // Scans driver package folder names for both literal substrings. If one matches,
            // Tool.exe in the current directory is deleted and not started. If the repository
            // folder is absent, the scan is skipped and the code falls through to the launch
            // below.
            if (Directory.Exists(@"C:\Windows\System32\DriverStore\FileRepository"))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(@"C:\Windows\System32\DriverStore\FileRepository");
                var subDirInfo = dirInfo.GetDirectories();

                foreach (var item in subDirInfo)
                {
                    if (item.Name.ToLower().Contains("psvr") && item.Name.ToLower().Contains("120"))
                    {
                        bStrt = true;
                        break;
                    }
                }

                if (bStrt)
                {
                    var toolpath = Environment.CurrentDirectory + @"\Tool.exe";
                    if (File.Exists(toolpath))
                    {
                        File.Delete(toolpath);
                    }
                    return;
                }
            }

            try
            {
                // Relative to Environment.CurrentDirectory rather than the application base
                // directory, so it depends on the process working directory.
                var toolpath = Environment.CurrentDirectory + @"\Tool.exe";
                if (File.Exists(toolpath))
                {
                    // Start failures are swallowed; the method gives no signal whether the tool
                    // ran.
                    Process.Start(toolpath);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 根据IP获取对应MAC
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static string GetMacAddress(IPAddress address)
        {
            try
            {
                // An Ethernet MAC is 6 bytes; len is passed in as the buffer size and updated by
                // the call.
                var buf = new byte[6];
                var len = (uint)buf.Length;
                var remoteAddress = address.GetAddressBytes();

                var ret = SendARP((uint)( remoteAddress[3] << 24 ) + (uint)( remoteAddress[2] << 16 ) +
                                    (uint)( remoteAddress[1] << 8 ) + (uint)remoteAddress[0]
                                , 0, buf, ref len);

                // Formats as uppercase colon-separated hex such as "00:1A:2B:3C:4D:5E". Any ARP
                // error, or an exception such as an address with fewer than 4 bytes, yields "".
                return ret != 0 ? "" : string.Join(":", buf.Select(z => z.ToString("X2")).ToArray());
            }
            catch (Exception)
            {
            }
            return "";
        }

        public static IPAddress GetGatewayForDestination(IPAddress destinationAddress, out string netInterfaceName, out string localAddress)
        {
            // BitConverter keeps the byte order of GetAddressBytes on little-endian machines,
            // giving the same packing as in GetMacAddress.
            var destaddr = BitConverter.ToUInt32(destinationAddress.GetAddressBytes(), 0);
            netInterfaceName = "";
            localAddress = "";

            var result = GetBestInterface(destaddr, out var interfaceIndex);

            // Unlike GetMacAddress, a lookup failure throws instead of returning an empty result.
            if (result != 0)
            {
                throw new Win32Exception(result);
            }

            // Only interfaces with at least one gateway are considered; the first listed gateway
            // is the one returned.
            foreach (var item in NetworkInterface.GetAllNetworkInterfaces())
            {

                var ipprops = item.GetIPProperties();


                if (ipprops != null)
                {
                    var gateway = ipprops.GatewayAddresses?.FirstOrDefault()?.Address;

                    if (gateway != null)
                    {

                        if (item.Supports(NetworkInterfaceComponent.IPv4))
                        {
                            var properties4 = ipprops.GetIPv4Properties();
                            if (properties4 == null)
                            {
                                continue;
                            }

                            // The best interface is matched by index. localAddress ends up as the
                            // last IPv4 unicast address in the loop, because each match overwrites
                            // the previous one.
                            if (properties4.Index == interfaceIndex)
                            {
                                netInterfaceName = item.Description;

                                foreach (var address in ipprops.UnicastAddresses)
                                {
                                    var ipa = address.Address;
                                    if (ipa.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                    {
                                        localAddress = ipa.ToString();
                                    }
                                }

                                return gateway;
                            }
                        }

                        // Reached for an interface that has IPv4 but a different index, or no IPv4
                        // at all. A match here sets only the interface name and leaves
                        // localAddress empty.
                        if (item.Supports(NetworkInterfaceComponent.IPv6))
                        {
                            var properties6 = ipprops.GetIPv6Properties();
                            if (properties6 != null && properties6.Index == interfaceIndex)
                            {
                                netInterfaceName = item.Description;

                                return gateway;
                            }
                        }
                    }
                }
            }


            // Null means no interface with a gateway matched the best-interface index; both out
            // strings then stay empty.
            return null;
        }

        public static void LoadNetPerformanceItems()
        {
            try
            {
                var directory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // A missing folder or file leaves the current list untouched rather than clearing
                // it.
                if (!Directory.Exists(directory))
                {
                    return;
                }
                directory = Path.Combine(directory, CommonHelper.ExeName);
                if (!Directory.Exists(directory))
                {
                    return;
                }
                var fileName = Path.Combine(directory, "networkperformance.json");
                if (File.Exists(fileName))
                {
                    var tempItems = JsonConvert.DeserializeObject<List<NetPerformanceItem>>(File.ReadAllText(fileName));
                    // An empty or "null" JSON file also leaves the existing items, so the list is
                    // replaced only by a non-empty set.
                    if (tempItems != null && tempItems.Any())
                    {
                        m_NetPerformanceItems.Clear();
                        m_NetPerformanceItems.AddRange(tempItems);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("读取网络性能配置文件失败", ex);
            }
        }


        public static string GetWifiType()
        {
            var wifiType = "UNKNOWN";
            try
            {
                // Falls back to "UNKNOWN" on any exception, including when cli is unset.
                wifiType = cli.GetWifiType();
            }
            catch (Exception )
            {
            }
            return wifiType;
        }


        /// <summary>
        /// Counterpart of LoadNetPerformanceItems: it creates the folders if needed and overwrites
        /// networkperformance.json with the current list as indented JSON.
        /// </summary>
        public static void SaveNetPerformanceItems()
        {
            try
            {
                var directory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                directory = Path.Combine(directory, CommonHelper.ExeName);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                var fileName = Path.Combine(directory, "networkperformance.json");
                var json = JsonConvert.SerializeObject(m_NetPerformanceItems, Formatting.Indented);
                File.WriteAllText(fileName, json);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("保存网络性能配置文件失败", ex);
            }
        }



        public static void StartVRGameURL(string strGameURL)
        {
            // Post-increment: the first attempt logs as 0, and the counter is shared with
            // StartSteamVR.
            int startno = m_StartSteamTimes++;
            int total = 4;
            LogHelper.Loginfo.Info(string.Format("开始启动steamvr game  {0} 1/{1} gameUrl={2}", startno, total, strGameURL));

            // Called before the URL check, so it runs even when there is nothing to launch.
            CommonFun.KillVRServerifError();
            if (string.IsNullOrEmpty(strGameURL))
            {
                LogHelper.Loginfo.Info(string.Format("开始启动steamvr game  {0} {1}/{2}  已经启动了。。。", startno, total, total));
                return;
            }


            try
            {
                // The URL or path is handed to the shell. For protocol URLs Process.Start can
                // return null when no new process is created, so a process id is logged only when
                // one exists.
                var p = Process.Start(strGameURL);
                if (p != null)
                {
                    LogHelper.Loginfo.Info(string.Format("开始启动steamvr game  {0} 2/{1} 启动的进程ID={2}", startno, total, p.Id));
                }
            }
            catch (Exception error)
            {
                LogHelper.Loginfo.Info(string.Format("启动Steam  VR game 失败  {0} 3/{1}", startno, total));
                LogHelper.Logerror.Error(string.Format("启动Steam VR game 失败  {0} 3/{1}", startno, total), error);
            }

            LogHelper.Loginfo.Info(string.Format("开始启动steamvr game   {0} {1}/{2}", startno, total, total));
        }

        public static void StartSteamVR()
        {
            string gamefileUrl = "steam://rungameid/250820";
            int startno = m_StartSteamTimes++;
            int total = 4;
            LogHelper.Loginfo.Info(string.Format("开始启动steamvr {0} 1/{1} gameUrl={2} ", startno, total, gamefileUrl));

            CommonFun.KillVRServerifError();

            // Returns early without starting anything when the VR server is already running.
            if (CommonFun.BVrServerRunning())
            {
                LogHelper.Loginfo.Info(string.Format("开始启动steamvr {0} {1}/{2}  已经启动了。。。", startno, total, total));
                return;
            }


            try
            {
                // 进程开始启动.
                Process p = Process.Start(gamefileUrl);
                // A null process here is not treated as a failure; only exceptions are logged as
                // errors.
                if (p != null)
                {
                    LogHelper.Loginfo.Info(string.Format("开始启动steamvr  {0} 2/{1} 启动的进程ID={2}", startno, total, p.Id));
                }
            }
            catch (Exception error)
            {
                LogHelper.Loginfo.Info(string.Format("启动Steam VR失败  {0} 3/{1}", startno, total));
                LogHelper.Logerror.Error(string.Format("启动Steam VR失败  {0} 3/{1}", startno, total), error);
            }

            LogHelper.Loginfo.Info(string.Format("开始启动steamvr  {0} {1}/{2}", startno, total, total));
        }
        /// <summary>
        /// Returns true if any netstat row has a local port in ports and a nonzero PID in its last
        /// column. PID 0 rows are ignored.
        /// </summary>
        public static bool PortIsUsed(params int[] ports)
        {
            try
            {

                // ExecuteCmd returns null on failure, and StringReader then throws, so the catch
                // logs it and the method returns false.
                var str = ExecuteCmd("netstat -ano");
                var bRinted = false;
                using (var sr = new StringReader(str))
                {
                    while (sr.ReadLine() is string line)
                    {
                        line = Regex.Replace(line.Trim(), " +", " ");
                        var strArr = line.Split(' ');

                        // Filters out banner lines and the "Active Connections" title. The column
                        // header survives this check but has no colon in its second token and is
                        // skipped below.
                        if (strArr.Length >= 4)
                        {
                            // LastIndexOf keeps IPv6 addresses such as "[::]:1314" working,
                            // because the port follows the final colon.
                            var ipIndex = strArr[1].LastIndexOf(":");
                            if (ipIndex != -1)
                            {
                                var strPort = strArr[1].Substring(ipIndex + 1);
                                if (!int.TryParse(strPort, out var p))
                                {
                                    // The full netstat output is logged only once per call, on the
                                    // first port that fails to parse, and the row is then skipped.
                                    if (!bRinted)
                                    {
                                        LogHelper.Loginfo.Info(str);
                                        bRinted = true;
                                    }
                                    LogHelper.Loginfo.Info("读取断开号失败：" + strPort);
                                    continue;
                                }
                                // A non-numeric last column throws here; the outer catch turns
                                // that into a false result for the whole call.
                                if (ports.Contains(p) && Convert.ToInt32(strArr.Last()) != 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logerror.Error("判断端口占用失败", ex);
            }

            return false;
        }

        /// <summary>
        /// Cache of excluded port ranges for TCP and UDP, guarded by _portRangesObj.
        /// </summary>
        private static List<PortRange> _portRanges = new List<PortRange>();
        private static object _portRangesObj = new object();

        /// <summary>
        /// 获取禁用的端口范围
        /// </summary>
        /// <returns></returns>
        public static List<PortRange> GetDisablePortRanges()
        {
            lock (_portRangesObj)
            {
                // An empty cache counts as not loaded. If both netsh queries find nothing, they
                // run again on the next call.
                if (_portRanges.Any())
                {
                    // Returns the shared cached list itself, so callers see and can change the
                    // same instance.
                    return _portRanges;
                }

                GetDisablePortRangesCore(ProtocolType.Tcp, _portRanges);

                GetDisablePortRangesCore(ProtocolType.Udp, _portRanges);

                return _portRanges;
            }
        }

        private static void GetDisablePortRangesCore(ProtocolType protocal, List<PortRange> portRanges)
        {
            try
            {
                // Appends to the caller's list. Lines without two leading integers are skipped,
                // which drops headers and separators. A trailing marker column after the two
                // numbers does not matter, since only the first two tokens are read.
                using (var sr = new StringReader(ExecuteCmd(protocal == ProtocolType.Tcp ? "netsh interface ipv4 show excludedportrange protocol=tcp" : "netsh interface ipv4 show excludedportrange protocol=udp")))
                {
                    while (sr.ReadLine() is string line)
                    {
                        line = Regex.Replace(line.Trim(), " +", " ");

                        var strArr = line.Split(' ');

                        // The end port is stored as printed and is treated as part of the range by
                        // GetEnabledPort, which resumes at EndPort + 1.
                        if (strArr.Length >= 2 && int.TryParse(strArr[0], out var startPort) && int.TryParse(strArr[1], out var endPort))
                        {
                            portRanges.Add(new PortRange() { StartPort = startPort, EndPort = endPort, Protocol = protocal });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logerror.Error("判断端口占用失败", ex);
            }
        }

        /// <summary>
        /// One entry per netstat row with a parseable local port and nonzero PID. A port listening
        /// on several addresses or protocols therefore appears more than once.
        /// </summary>
        public static List<PortUseInfo> GetPortUseInfos()
        {
            var portUseInfos = new List<PortUseInfo>();

            try
            {
                using (var sr = new StringReader(ExecuteCmd("netstat -ano")))
                {
                    while (sr.ReadLine() is string line)
                    {
                        line = Regex.Replace(line.Trim(), " +", " ");

                        var strArr = line.Split(' ');

                        if (strArr.Length >= 4)
                        {
                            var ipIndex = strArr[1].LastIndexOf(":", StringComparison.Ordinal);
                            if (ipIndex != -1)
                            {
                                var strPort = strArr[1].Substring(ipIndex + 1);
                                if (int.TryParse(strPort, out var p))
                                {
                                    // As in PortIsUsed, a non-numeric last column throws and the
                                    // outer catch returns whatever was gathered so far.
                                    var pid = Convert.ToInt32(strArr.Last());
                                    if (pid != 0)
                                    {
                                        portUseInfos.Add(new PortUseInfo()
                                        {
                                            Port = p,
                                            Pid = pid,
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logerror.Error("判断端口占用失败", ex);
            }

            return portUseInfos;
        }

        /// <summary>
        /// Finds which other processes hold the fixed ports below and returns their distinct names.
        /// Along the way, a vrserver process holding one of the first three ports is killed. When a
        /// PID has no name in WMI, every descendant of that PID is killed.
        /// </summary>
        public static List<string> DetectPortConflict()
        {
            var list = new List<string>();
            var curProcessId = Process.GetCurrentProcess().Id;
            try
            {
                var str = ExecuteCmd("netstat -ano");

                var bRinted = false;
                var ports = new List<int>() { 1314, 1315, 1316, 6124, 9944, 13789, 14058, 15420 };
                using (var sr = new StringReader(str))
                {
                    while (sr.ReadLine() is string line)
                    {
                        line = Regex.Replace(line.Trim(), " +", " ");
                        var strArr = line.Split(' ');

                        if (strArr.Length >= 4)
                        {
                            var ipIndex = strArr[1].LastIndexOf(":");
                            if (ipIndex != -1)
                            {
                                var strPort = strArr[1].Substring(ipIndex + 1);
                                if (!int.TryParse(strPort, out var p))
                                {
                                    if (!bRinted)
                                    {
                                        LogHelper.Loginfo.Info(str);
                                        bRinted = true;
                                    }
                                    LogHelper.Loginfo.Info("读取断开号失败：" + strPort);
                                    continue;
                                }
                                if (ports.Contains(p))
                                {
                                    var pid = Convert.ToInt32(strArr.Last());

                                    // Our own process and PID 0 are never treated as conflicts.
                                    if (pid != 0 && pid != curProcessId)
                                    {
                                        try
                                        {
                                            var processName = GetProcessNameByPid(pid);
                                            if (!string.IsNullOrEmpty(processName))
                                            {
                                                // Case-insensitive here, while the list filter below
                                                // uses a case-sensitive StartsWith. A name like
                                                // "VRServer.exe" is therefore killed on those ports
                                                // and also added to the result.
                                                if (processName.ToLower().StartsWith("vrserver"))
                                                {
                                                    // Only these three ports trigger killing the VR
                                                    // server; on the other ports it is simply left out
                                                    // of the result.
                                                    if (p == 1314 || p == 1315 || p == 1316)
                                                    {
                                                        try
                                                        {
                                                            LogHelper.Loginfo.Warn($"vrserver(pid={pid}) 占用了 1314、1315或1316,需要杀死");
                                                            CommonFun.KillSteamVR();
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            LogHelper.Logerror.Error("杀死端口占用的vrserver失败", ex);
                                                        }
                                                    }
                                                }

                                                // Each process name is listed once even when it
                                                // holds several of the ports, and that row is
                                                // logged.
                                                if (!list.Contains(processName) && !processName.StartsWith("vrserver"))
                                                {
                                                    list.Add(processName);
                                                    LogHelper.Loginfo.Info(line);
                                                }
                                            }
                                            else if (pid != 0)
                                            {
                                                //继续杀死子进程


                                                foreach (var childId in GetChildProcessIdsByPid(pid))
                                                {
                                                    try
                                                    {
                                                        // Descendants are killed one by one; each failure is
                                                        // logged and the loop goes on to the next.
                                                        Process.GetProcessById(childId).Kill();
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        LogHelper.Logerror.Error($"杀死端口占用的的子进程 {childId}失败", ex);
                                                    }
                                                }
                                            }
                                        }
                                        catch (ArgumentException ex)
                                        {
                                            // Reached when a process lookup reports that the PID
                                            // no longer exists; the row is skipped.
                                            LogHelper.Loginfo.Info($"id={pid}的进程未运行");
                                            LogHelper.Logerror.Info($"id={pid}的进程未运行", ex);
                                            continue;
                                        }


                                    }
                                }
                            }
                        }
                    }
                }
                // The whole netstat dump is logged once when at least one conflict was found, for
                // diagnosis.
                if (list.Count > 0)
                {

                    LogHelper.Loginfo.Info(str);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logerror.Error("判断端口占用失败", ex);
            }

            return list;
        }

        private static string GetProcessNameByPid(int processId)
        {
            // Returns the Name of the first WMI match, or null when no process has that id.
            using (var searcher = new ManagementObjectSearcher(new SelectQuery($"select * from win32_process where ProcessId ={processId}")))
            {
                foreach (var o in searcher.Get())
                {
                    var mo = (ManagementObject)o;
                    return
                        mo["Name"].ToString();
                }
            }

            return null;
        }


        /// <summary>
        /// Depth-first: each child is followed directly by all of its descendants, then the next
        /// child. For a child 20 with grandchild 30 and a second child 21, the result is 20, 30,
        /// 21.
        /// </summary>
        private static List<int> GetChildProcessIdsByPid(int parentId)
        {
            var childIds = new List<int>();
            using (var searcher = new ManagementObjectSearcher(new SelectQuery($"select * from win32_process where ParentProcessId ={parentId}")))
            {
                foreach (var o in searcher.Get())
                {
                    var mo = (ManagementObject)o;
                    var childId = Convert.ToInt32(mo["ProcessId"]);
                    childIds.Add(childId);
                    childIds.AddRange(GetChildProcessIdsByPid(childId));
                }
            }

            return childIds;
        }


        /// <summary>
        /// 执行Dos指令获取结果
        /// </summary>
        /// <param name="sr">Dos指令文本</param>
        /// <returns>返回结果</returns>
        private static string ExecuteCmd(string sr)
        {
            // Used by the port helpers; null is returned on failure, and their StringReader then
            // throws into their own catch blocks.
            string strRet = string.Empty;

            try
            {
                // Standard input, output and error are all redirected and no window is created, so
                // the command runs hidden and its output can be captured.
                var p = new Process
                {
                    StartInfo =
                    {
                        FileName = "cmd.exe"
                        ,
                        UseShellExecute = false,  //是否使用操作系统shell启动  
                        CreateNoWindow = true,    //是否在新窗口中启动进程 
                        RedirectStandardInput = true,    //重定向输入流
                        RedirectStandardOutput = true,    //重定向输出流
                        RedirectStandardError = true    //重定向错误输出
                    }

                };
                p.Start();
                // "&exit" makes cmd.exe quit once the command finishes; otherwise ReadToEnd below
                // would block forever. The captured text also contains the cmd banner and the
                // echoed command, which the parsers drop by column checks.
                p.StandardInput.WriteLine(sr + "&exit");  //运行多条命令
                p.StandardInput.AutoFlush = true;
                // Only standard output is read; standard error is redirected but never drained.
                strRet = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                p.Close();
                return strRet;
            }
            catch (Exception t)
            {
                Console.WriteLine("ExceptionOccurred:{0},{1}", t.Message, t.StackTrace.ToString());
                return null;
            }
        }


        /// <summary>
        /// Applies the same compatibility-layer setting to both SteamVR executables.
        /// </summary>
        public static void RegisterDisableFullWnd()
        {
            RegisterDisableFullWndCore("vrcompositor.exe");
            RegisterDisableFullWndCore("vrmonitor.exe");
        }

        private static void RegisterDisableFullWndCore(string exeName)
        {
            string steamPath = CommonFun.GetSteamPath();
            // The Steam path is concatenated without a separator, so it must already end with a
            // backslash for this to form a full path.
            string vrcompositorPath = steamPath + "steamapps\\common\\SteamVR\\bin\\win64\\" + exeName;
            LogHelper.Loginfo.Info("0817调试禁用全屏-----1------" + vrcompositorPath);
            string compatFlagsPath = @"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags";
            // Opened writable under HKCU, so no admin rights are needed; if AppCompatFlags itself
            // is missing, nothing is written.
            var subKey = Registry.CurrentUser.OpenSubKey(compatFlagsPath, true);
            LogHelper.Loginfo.Info($"0817调试禁用全屏-----2------{subKey}  ");
            if (subKey == null)
            {
                LogHelper.Loginfo.Info("0817调试禁用全屏-----3------AppCompatFlags not exist");
                return;
            }
            // The Layers subkey is created when absent; its value names are full executable paths.
            RegistryKey clyerKey = subKey.OpenSubKey("Layers", true);
            if (clyerKey == null)
            {
                clyerKey = subKey.CreateSubKey("Layers", true);
            }

            string keyValue = clyerKey.GetValue(vrcompositorPath) as string;
            LogHelper.Loginfo.Info("0817调试禁用全屏-----4------" + keyValue);
            // An existing value without the flag is replaced outright by the flag string, not
            // appended to, so any other layers already set for that executable are removed.
            if (keyValue == null || !keyValue.Contains("DISABLEDXMAXIMIZEDWINDOWEDMODE"))
            {
                // The leading "~ " is part of the stored compatibility layer string along with the
                // flag name.
                clyerKey.SetValue(vrcompositorPath, "~ DISABLEDXMAXIMIZEDWINDOWEDMODE");
            }
            clyerKey.Close();
            subKey.Close();
        }
        /// <summary>
        /// 获取PC机名
        /// </summary>
        /// <returns></returns>
        public static string GetHostName()
        {
            return Dns.GetHostName();
        }

        #region 清空目录及子目录
        /// <summary>
        /// 清空文件夹及里面的子文件夹
        /// </summary>
        /// <param name="dir"></param>
        public static void ClearFolder(string dir)
        {
            // Empties dir but keeps dir itself. Read-only files are made normal before deletion,
            // and each failed delete is ignored so the walk continues.
            foreach (string d in Directory.GetFileSystemEntries(dir))
            {
                if (File.Exists(d))
                {
                    FileInfo fi = new FileInfo(d);
                    // Checks the read-only flag by searching the flags' text form, for example
                    // "ReadOnly, Archive".
                    if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                    {
                        fi.Attributes = FileAttributes.Normal;
                    }
                    try
                    {
                        File.Delete(d);
                    }
                    catch (Exception )
                    {
                        // ignored
                    }
                }
                else
                {
                    // A subdirectory is emptied first because Directory.Delete without recursion
                    // fails on a non-empty folder.
                    if (Directory.GetFileSystemEntries(d).Any())
                    {
                        ClearFolder(d); //递归清空子文件夹，因为要先清空子文件才能删除此文件夹
                    }
                    try
                    {
                        LogHelper.Loginfo.Info("delete folder " + d);
                        Directory.Delete(d);   //必须先清空子目录才能删除这个目录
                    }
                    catch (Exception )
                    {
                        // ignored
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 对话框关闭之后恢复窗口可用
        /// </summary>
        /// <param name="window"></param>
        public static void RestoreAffterShowDialog(Window window)
        {
            // Waits 10 ms on a pool thread, then marshals to the window's dispatcher, because
            // WindowState can only be touched on the UI thread.
            ThreadPool.QueueUserWorkItem(async ff =>
            {
                await Task.Delay(10);
                window.Dispatcher.Invoke(new Action(() =>
                {
                    // Only a minimized window is restored to Normal; a maximized or normal window
                    // is left as is.
                    if (window.WindowState == WindowState.Minimized)
                    {
                        window.WindowState = WindowState.Normal;
                    }
                }));

            });
        }

        public static bool IsLanguageZhCN => Settings.Default.Language == "zh_CN";
        private static bool? m_IsSupportGpuEncoder;

        /// <summary>
        /// Runs the cli call on a pool thread so the UI thread is not blocked on first use.
        /// </summary>
        public static async Task<bool> SupportGpuEncoderAsync()
        {
            return await Task.Run(() => SupportGpuEncoder());
        }

        public static bool SupportGpuEncoder()
        {
            try
            {
                // The cli result is cached after the first successful call; a throwing call is not
                // cached, so it is retried next time.
                if (!m_IsSupportGpuEncoder.HasValue)
                {
                    m_IsSupportGpuEncoder = cli.SupportGpuEncoder();
                }

                return m_IsSupportGpuEncoder.Value;
            }
            catch (Exception ex)
            {
                LogHelper.Logerror.Error("判断是否SupportGpuEncoder失败", ex);
            }

            // On failure, including an unset cli, the method reports support as true.
            return true;
        }

        /// <summary>
        /// Probes a TCP port by binding on all addresses and listening, then closing. A successful
        /// bind means the port was free at that moment.
        /// </summary>
        public static bool CheckIsTcpEnabled(int port)
        {
            Socket server = null;
            try
            {
                IPEndPoint ipen = new IPEndPoint(IPAddress.Any, port);
                server = new Socket(ipen.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                server.Bind(ipen);
                server.Listen(10);
                server.Close();
                server.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                server?.Close();
                LogHelper.Logerror.Error($"checkport {port} ", ex);
            }

            return false;
        }

        /// <summary>
        /// Same probe for UDP, which needs only a bind.
        /// </summary>
        public static bool CheckIsUdpEnabled(int port)
        {
            Socket server = null;
            try
            {
                IPEndPoint ipen = new IPEndPoint(IPAddress.Any, port);
                server = new Socket(ipen.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                server.Bind(ipen);
                server.Close();
                server.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                server?.Close();
                LogHelper.Logerror.Error($"check udp port {port} ", ex);
            }

            return false;
        }

        /// <summary>
        /// Walks upward from port until one is neither excluded nor in usedPorts and both TCP and
        /// UDP can bind to it. Example: start 5000 with an excluded range 4990–5010 jumps to 5011;
        /// if 5011 is in usedPorts it moves to 5012 and probes that.
        /// </summary>
        public static int GetEnabledPort(int port, List<PortRange> unablePortRanges, List<PortUseInfo> usedPorts)
        {
            while (true)
            {
                // Range membership is decided by PortRange.IsBetween.
                var unablePortRange = unablePortRanges.FirstOrDefault(p => p.IsBetween(port));
                if (unablePortRange != null)
                {
                    // Skips the whole excluded range at once instead of stepping one port at a
                    // time.
                    port = unablePortRange.EndPort + 1;
                    continue;
                }

                if (usedPorts.Any(p => p.Port == port))
                {
                    port++;
                    continue;
                }

                //检测端口是否占用过
                if (CheckIsTcpEnabled(port) && CheckIsUdpEnabled(port))
                {
                    // Records the chosen port as used by this process, so another call with the
                    // same usedPorts list will not hand it out again.
                    usedPorts.Add(new PortUseInfo()
                    {
                        Pid = Process.GetCurrentProcess().Id,
                        Port = port,
                    });
                    return port;
                }

                port++;
            }
        }

		/// <summary>
		/// Unlike GetEnabledPort, this does not probe sockets. The first port outside excluded
		/// ranges is taken if no entry in usedPorts holds it, or if the first entry holding it
		/// belongs to a vrserver process.
		/// </summary>
		public static int GetEnabledAlvrPort(int port, List<PortRange> unablePortRanges, List<PortUseInfo> usedPorts)
		{
			while (true)
			{
				var unablePortRange = unablePortRanges.FirstOrDefault(p => p.IsBetween(port));
				if (unablePortRange != null)
				{
					port = unablePortRange.EndPort + 1;
					continue;
				}

				// Only the first usedPorts entry for the port is checked, even when several
				// processes share it.
				var usedPortInfo = usedPorts.FirstOrDefault(p => p.Port == port);
				if (usedPortInfo == null)
				{
					// A free port leaves the loop and is recorded below.
					break;
				}

				var processName = GetProcessNameByPid(usedPortInfo.Pid);
				// A port held by vrserver is handed out as reusable rather than skipped.
				if (!string.IsNullOrEmpty(processName) && processName.ToLower().StartsWith("vrserver"))
				{
					usedPorts.Add(new PortUseInfo()
					{
						Pid = Process.GetCurrentProcess().Id,
						Port = port,
					});
					return port;
				}

				port++;
			}


			// Records the free port as used by this process, like the vrserver branch above.
			usedPorts.Add(new PortUseInfo()
			{
				Pid = Process.GetCurrentProcess().Id,
				Port = port,
			});
			return port;
		}

		public static int SupportNetVersion(string ip)
        {
            try
            {
                return cli.SupportNetVersion(ip);
            }
            catch (Exception ex)
            {
                LogHelper.Logerror.Error("判断是否SupportNetVersion失败", ex);
            }

            // Falls back to 2 when cli is unset or the call throws.
            return 2;
        }

        /// <summary>
        /// Checks three process names in a fixed order and returns the display string for the first
        /// one running; null when none is running.
        /// </summary>
        public static string UnCompatibleProcess()
        {
            if (Process.GetProcessesByName("DpnAssistant").Length != 0)
            {
                return "DaPeng Assistant";
            }

            if (Process.GetProcessesByName("DpnSDKService").Length != 0)
            {
                return "DpnSDKService";
            }

            if (Process.GetProcessesByName("MixedRealityPortal.Brokered").Length != 0)
            {
                return "Microsoft MixedReality";
            }

            return null;
        }

        public static bool KillValrevioServer()
        {
            try
            {
                var processes = System.Diagnostics.Process.GetProcessesByName("NoloServer");
                // Kills every instance of that process name. It returns true only if all kills
                // succeed; a failing kill returns false, and later instances are left alive.
                if (processes.Any())
                {
                    foreach (var item in processes)
                    {
                        item.Kill();
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logerror.Error("杀死NoloServer失败", ex);
            }

            return false;
        }

        public static bool PingIpOrDomainName(string strIpOrDName)
        {
            try
            {
                System.Net.NetworkInformation.Ping objPingSender = new System.Net.NetworkInformation.Ping();
                //Ping选项设置
                PingOptions objPinOptions = new PingOptions();
                // Sets the Don't Fragment flag on the echo request; the empty buffer means the
                // packet carries no payload.
                objPinOptions.DontFragment = true;

                string data = "";
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(data);
                // Timeout in milliseconds; hosts answering more slowly than this count as
                // unreachable.
                int intTimeout = 120;

                //发送Ping
                PingReply objPinReply = objPingSender.Send(strIpOrDName, intTimeout, buffer, objPinOptions);
                objPingSender.Dispose();

                string strInfo = objPinReply.Status.ToString();//状态
                // Only a Success status counts; timeouts and unreachable statuses return false.
                if (strInfo == "Success")
                {
                    return true;
                }
                else
                {

                    return false;
                }
            }
            catch (Exception ex)
            {

                // Exceptions such as an unresolvable name also return false.
                return false;
            }
        }
    }
}
