/*
 * Sets up and holds the app's long-lived services: TheApp builds a DriverManager, a
 * ValrevioManager and a SaveTallyHttpClient once in InitTheApp and exposes them to the rest of the
 * app. DriverManager edits the OpenVR driver list so that only the chosen driver is registered,
 * remembering the foreign entries it removed until RecoverOtherDriver writes them back.
 * ValrevioManager feeds tracking callbacks into GlobalParameters and polls controller battery on a
 * timer. SaveTallyHttpClient watches process starts and stops to time game sessions and writes
 * each finished one as a JSON file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALVAFEN.Common;
using GALVAFEN.DataMode;
using GALVAFEN.DataRecords;
using GALVAFEN.Model;
using GALVAFEN.RemoteDisplay;
using GALVAFEN.Utils;
using OBTAVEX;
using ValrevioWpfCommon;

namespace GALVAFEN.CoreFiles
{
    /// <summary>
    /// The process-wide singletons: the windows, the managers and the headset link.
    /// </summary>
    public static class TheApp
    {
        /// <summary>
        /// The protocol version a headset must report (WifiDeviceInfo.BVersionOK); the wired Sonic entry
        /// is built with it.
        /// </summary>
        const int ALVRProtocolVersion = 18;

        public static MainWindow TheMainWindow { get; set; }

        public static DevOperatPage TheWifiDevPage { get; set; }

        /// <summary>
        /// These stay null until InitTheApp runs; the private setters mean only this class assigns
        /// them.
        /// </summary>
        internal static DriverManager TheDriverManager { get; private set; }

        public static ValrevioManager TheValrevioManager { get; private set; }

        internal static SaveTallyHttpClient TheSaveTallyHttpClient { get; private set; }

        /// <summary>
        /// Builds the managers, starts the tracking device and the headset link before the main window
        /// is created, and starts answering the headset's ZMQ requests.
        /// </summary>
        public static void InitTheApp()
        {
            TheDriverManager = new DriverManager();
            TheValrevioManager = new ValrevioManager();
            // Runs before the headset link below, so tracking callbacks and the battery timer are
            // active even when the link fails to start.
            TheValrevioManager.StartValrevioDevice();
            TheSaveTallyHttpClient = new SaveTallyHttpClient();
            // A failure creating ValrevioInterfaceCLI or initialising ZMQSession is only logged,
            // so the managers built above stay usable.
            try
            {
                CommonHelper.cli = new ValrevioInterfaceCLI();
                ZMQSession.Instance.Init();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("InitTheApp: headset link", ex);
            }
        }

        public static string AppVersion()
        {
            // An assembly version always has four parts, so this returns a string such as 1.0.0.0.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// The distribution channel reported with the version.
        /// </summary>
        public static string AppVersionChanel()
        {
            return "galvafen";
        }

        public static int GetALVRProtocolVersion()
        {
            return ALVRProtocolVersion;
        }

        /// <summary>
        /// Opens the page that explains the wired connection of a headset and returns its address.
        /// </summary>
        public static string GetOcluskey()
        {
            const string url = "http://download.vendor.example/download/Sonic_line.html";
            // The page opens through ProcessStart, so a failure is only logged and the address is
            // returned anyway.
            ProcessStart(url);
            return url;
        }

        /// <summary>
        /// Opens a web page or starts a program; a failure is logged.
        /// </summary>
        public static void ProcessStart(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ProcessStart " + url, ex);
            }
        }
    }

    /// <summary>
    /// Registers this app's SteamVR driver for a device kind in openvrpaths.vrpath (the list that
    /// vrpathreg keeps) and takes the other drivers out of it; RecoverOtherDriver puts them back.
    /// </summary>
    internal class DriverManager
    {
        /// <summary>
        /// External driver paths that InstallDriver took out of the list, not counting ones under
        /// this app's folder; they are held only in memory, so RecoverOtherDriver can restore them
        /// only within the same run.
        /// </summary>
        private readonly List<string> m_RemovedDrivers = new List<string>();

        public static string OpenVrPathsFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "openvr", "openvrpaths.vrpath");

        /// <summary>
        /// The folder of the driver that streams to a headset of this kind.
        /// </summary>
        public static string GetDriverPath(EDevType devType)
        {
            // Three device kinds map to bundled driver folders under the app's base directory;
            // every other kind uses the folder that CommonFun.GetDriverPathALVR returns.
            switch (devType)
            {
                case EDevType.ePSVRDevice:
                    return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "drivers", "psvrnolo");
                case EDevType.eUSBDevice:
                    return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "drivers", "huaweinolo");
                case EDevType.eGalvorioGlass:
                    return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "drivers", "huaweicv1pro");
                default:
                    return CommonFun.GetDriverPathALVR();
            }
        }

        public EDriverError InstallDriver(EDevType devType)
        {
            string driverPath = GetDriverPath(devType);
            // The checks run in order and stop at the first problem, each with its own
            // EDriverError: no list file, no driver folder, unreadable file, invalid JSON, then a
            // failed write.
            if (!File.Exists(OpenVrPathsFile))
            {
                return EDriverError.eNotFindOpenvrReg;
            }
            if (!Directory.Exists(driverPath))
            {
                return EDriverError.ePathFileNotExist;
            }
            string text;
            try
            {
                text = File.ReadAllText(OpenVrPathsFile);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("InstallDriver read", ex);
                return EDriverError.eReadConfigFail;
            }
            JObject paths;
            try
            {
                paths = JObject.Parse(text);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("InstallDriver parse", ex);
                return EDriverError.eJsonFormatError;
            }
            // A list that is missing or not an array is treated as empty, so the result holds just
            // driverPath.
            var drivers = paths["external_drivers"] as JArray ?? new JArray();
            // Iterates a snapshot of the strings because the loop removes from drivers as it goes;
            // a duplicated entry appears twice in the snapshot, and each copy is removed.
            foreach (var driver in drivers.Select(d => d.ToString()).ToList())
            {
                // Entries are compared as full paths, ignoring case, so an entry naming the same
                // folder as driverPath in a differently written form is kept.
                if (string.Equals(Path.GetFullPath(driver), Path.GetFullPath(driverPath), StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                drivers.Remove(drivers.First(d => d.ToString() == driver));
                // Entries under the app's own folder, such as the other bundled drivers, are
                // removed but not remembered: switching from psvrnolo to huaweinolo drops psvrnolo
                // for good, while a foreign driver is stored once for RecoverOtherDriver.
                bool ownDriver = Path.GetFullPath(driver).StartsWith(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), StringComparison.OrdinalIgnoreCase);
                if (!ownDriver && !m_RemovedDrivers.Contains(driver))
                {
                    m_RemovedDrivers.Add(driver);
                }
            }
            // Adds driverPath only when no entry has exactly the same text, so repeated installs
            // do not duplicate it.
            if (!drivers.Any(d => d.ToString() == driverPath))
            {
                drivers.Add(driverPath);
            }
            paths["external_drivers"] = drivers;
            try
            {
                File.WriteAllText(OpenVrPathsFile, paths.ToString());
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("InstallDriver write", ex);
                return EDriverError.eInstallDriverFail;
            }
            return EDriverError.eSuccess;
        }

        public void RecoverOtherDriver()
        {
            // With nothing recorded or no list file, there is nothing to restore, and the recorded
            // entries are kept for a later call.
            if (m_RemovedDrivers.Count == 0 || !File.Exists(OpenVrPathsFile))
            {
                return;
            }
            try
            {
                JObject paths = JObject.Parse(File.ReadAllText(OpenVrPathsFile));
                var drivers = paths["external_drivers"] as JArray ?? new JArray();
                // Restores only entries that are not already present, so a driver registered again
                // in the meantime is not doubled.
                foreach (var driver in m_RemovedDrivers.Where(r => !drivers.Any(d => d.ToString() == r)))
                {
                    drivers.Add(driver);
                }
                paths["external_drivers"] = drivers;
                File.WriteAllText(OpenVrPathsFile, paths.ToString());
                // Cleared only after the write succeeds; if reading or writing throws, the list
                // survives for the next attempt.
                m_RemovedDrivers.Clear();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("RecoverOtherDriver", ex);
            }
        }
    }

    /// <summary>
    /// The tracking-data pipeline of the device DLL: starts and stops the device, follows which parts
    /// send data, polls the controllers' battery and applies the head origin a headset sent.
    /// </summary>
    public class ValrevioManager
    {
        /// <summary>
        /// Held in fields so that the same delegate instances stay referenced for the manager's
        /// lifetime while they are registered with ValrevioDevice.
        /// </summary>
        private readonly pfnDataCallBack m_DataCallBack;
        private readonly pfnDataCallBack m_ZmqDataCallBack;
        private Timer m_BatteryTimer;
        /// <summary>
        /// Gate for OnNewZmqData; it is false by default, so ZMQ-delivered data is dropped until
        /// EnableZMQData(true) is called.
        /// </summary>
        private bool m_ZmqData;

        /// <summary>
        /// Only OnNewData clears this; a caller sets it to true so that the next data applies
        /// SetPosition once.
        /// </summary>
        public static bool IsFirstData { get; set; }

        /// <summary>
        /// The head origin the headset asked for; applied on the first data of a connection.
        /// </summary>
        public static NVector3 SetPosition { get; set; }

        public bool BCheckButerry { get; set; }

        public int LeftHandBattery { get; private set; }

        public int RightHandBattery { get; private set; }

        public ValrevioManager()
        {
            m_DataCallBack = OnNewData;
            m_ZmqDataCallBack = OnNewZmqData;
        }

        public void StartValrevioDevice()
        {
            try
            {
                ValrevioDevice.RegistCallBack(ECallBackTypes.eOnNewData, m_DataCallBack);
                ValrevioDevice.RegistCallBack(ECallBackTypes.eOnNewDataZmQ, m_ZmqDataCallBack);
                ValrevioDevice.OpenValrevioApi();
                if (m_BatteryTimer == null)
                {
                    // Created once: the first tick comes at once, then one every 5000 ms on a
                    // thread-pool thread; a second start does not add another timer.
                    m_BatteryTimer = new Timer(o => CheckBattery(), null, 0, 5000);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("StartValrevioDevice", ex);
            }
        }

        public void StopNoloDevice()
        {
            // Setting the field to null lets a later StartValrevioDevice create a fresh timer.
            m_BatteryTimer?.Dispose();
            m_BatteryTimer = null;
            try
            {
                ValrevioDevice.CloseValrevioApi();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("StopNoloDevice", ex);
            }
        }

        /// <summary>
        /// While on, the tracking data that arrives through the headset's ZMQ link is taken as well as
        /// the local data.
        /// </summary>
        public void EnableZMQData(bool enable)
        {
            m_ZmqData = enable;
        }

        public void HandClearBattery()
        {
            LeftHandBattery = 0;
            RightHandBattery = 0;
        }

        public Task<QueryInfoResult> QueryDeviceInfo(EValrevioDeviceType type)
        {
            return Task.Run(() =>
            {
                try
                {
                    // Each buffer has capacity 64 for the DLL to fill; a false return or an
                    // exception yields a null result, so awaiting callers must check for null.
                    var sn = new StringBuilder(64);
                    var wuliao = new StringBuilder(64);
                    var hardware = new StringBuilder(64);
                    var software = new StringBuilder(64);
                    if (!ValrevioDevice.QueryDeviceInfo(type, sn, wuliao, hardware, software))
                    {
                        return null;
                    }
                    return new QueryInfoResult
                    {
                        SN = sn.ToString(),
                        Wuliao = wuliao.ToString(),
                        HardwareVersion = hardware.ToString(),
                        SoftwareVersion = software.ToString(),
                    };
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("QueryDeviceInfo " + type, ex);
                    return null;
                }
            });
        }

        private void CheckBattery()
        {
            // Polling is off until BCheckButerry is set; the ticks still run but return here, and
            // the last readings stay as they were.
            if (!BCheckButerry)
            {
                return;
            }
            try
            {
                LeftHandBattery = ValrevioDevice.GetDeviceBattery(EValrevioDeviceType.eLeftController);
                RightHandBattery = ValrevioDevice.GetDeviceBattery(EValrevioDeviceType.eRightController);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("CheckBattery", ex);
            }
        }

        private void OnNewZmqData(ref ValrevioData data)
        {
            if (m_ZmqData)
            {
                // Forwards into the same handler, so ZMQ data updates the same flags and
                // statistics as local data.
                OnNewData(ref data);
            }
        }

        private void OnNewData(ref ValrevioData data)
        {
            // A non-zero track status marks a part as connected; the base station is judged by a
            // non-zero battery instead. Each assignment goes through GlobalParameters.Set, so only
            // changes notify.
            GlobalParameters.Instance.IsHeadConnected = data.HmdData.TrackPos.Status != 0;
            GlobalParameters.Instance.IsLeftHandConnected = data.LeftHand.TrackPos.Status != 0;
            GlobalParameters.Instance.IsRightHandConnected = data.RightHand.TrackPos.Status != 0;
            GlobalParameters.Instance.IsBaseConnected = data.BaseStation.Battery != 0;
            _ = DataStatistics.Instance.ValrevioHareware.GetInfo(GlobalParameters.Instance.IsBaseConnected ? 1 : 0,
                GlobalParameters.Instance.IsLeftHandConnected ? 1 : 0, GlobalParameters.Instance.IsRightHandConnected ? 1 : 0);
            if (IsFirstData)
            {
                // Cleared before applying, so the origin is set at most once each time IsFirstData
                // is raised.
                IsFirstData = false;
                var origin = SetPosition;
                // An origin of all zeros counts as none: (0, 1.6, 0) is applied, while (0, 0, 0)
                // is skipped.
                if (origin.x != 0 || origin.y != 0 || origin.z != 0)
                {
                    ValrevioDevice.SetHeadOriginPosition(origin.x, origin.y, origin.z);
                }
            }
        }
    }

    /// <summary>
    /// The usage-statistics ("tally") client: writes the tally records under
    /// &lt;LocalApplicationData&gt;/BeldeRix/&lt;relPath&gt;/ and times the play sessions of the
    /// Steam games whose processes start and stop.
    /// </summary>
    internal class SaveTallyHttpClient
    {
        public SaveTallyEquipment TheSaveTallyEquipment = new SaveTallyEquipment();
        public SaveTallyGame saveTallyGame = new SaveTallyGame();
        public List<SaveTallyGameList> TheSaveTallyGameList = new List<SaveTallyGameList>();
        public ManagementEventWatcher m_ProcessStartWatcher;
        public ManagementEventWatcher m_ProcessStopWatcher;

        public SaveTallyHttpClient()
        {
            // WMI's process traces exist on Windows only.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }
            try
            {
                m_ProcessStartWatcher = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_ProcessStartTrace"));
                // Handlers run on WMI's event threads, not the UI thread, which is why the session
                // list is locked.
                m_ProcessStartWatcher.EventArrived += (s, e) => OnGameStarted(e.NewEvent.Properties["ProcessName"].Value as string);
                m_ProcessStopWatcher = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_ProcessStopTrace"));
                m_ProcessStopWatcher.EventArrived += (s, e) => OnGameStopped(e.NewEvent.Properties["ProcessName"].Value as string);
                m_ProcessStartWatcher.Start();
                m_ProcessStopWatcher.Start();
            }
            catch (Exception ex)
            {
                // When the watchers cannot be created or started, this is logged and no game
                // sessions get timed.
                LogHelper.WriteLog("SaveTallyHttpClient: process watchers", ex);
            }
        }

        public void SaveTongjiInfoToFile(string relPath, string json)
        {
            try
            {
                // Records go to LocalApplicationData, then the CommonHelper.ExeName folder, then
                // relPath; folders are created as needed.
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CommonHelper.ExeName, relPath);
                Directory.CreateDirectory(folder);
                // Files are named by the current local time to the millisecond, so names sort in
                // time order; two records in the same millisecond under one relPath share a name,
                // and the second overwrites the first.
                File.WriteAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".json"), json);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SaveTongjiInfoToFile " + relPath, ex);
            }
        }

        /// <summary>
        /// A started process that is the binary of a Steam game opens a play session.
        /// </summary>
        public void OnGameStarted(string processName)
        {
            // Matches on the file name of each app's binary_path_windows, ignoring case: an app
            // whose path ends in game.exe matches a process named game.exe. If the app list is
            // null or nothing matches, no session opens.
            var game = CommonHelper.steamapps?.FirstOrDefault(a => !string.IsNullOrEmpty(a.binary_path_windows)
                && string.Equals(Path.GetFileName(a.binary_path_windows), processName, StringComparison.OrdinalIgnoreCase));
            if (game == null)
            {
                return;
            }
            // Start and stop events arrive on different threads, so every access to the list is
            // locked.
            lock (TheSaveTallyGameList)
            {
                TheSaveTallyGameList.Add(new SaveTallyGameList
                {
                    ExeName = processName,
                    GameName = game.strings?.en_us?.name,
                    GameId = game.app_key,
                    GameStart = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                });
            }
        }

        /// <summary>
        /// The end of a game's process closes its session and writes the saveTallyGame record.
        /// </summary>
        public void OnGameStopped(string processName)
        {
            SaveTallyGameList session;
            lock (TheSaveTallyGameList)
            {
                // Sessions are kept in start order, so with two copies running, the one started
                // first is closed first; a process that opened no session returns here.
                session = TheSaveTallyGameList.FirstOrDefault(g => string.Equals(g.ExeName, processName, StringComparison.OrdinalIgnoreCase) && g.GameStop == null);
                if (session == null)
                {
                    return;
                }
                // Removed inside the lock so that two stop events for one process cannot close the
                // same session.
                TheSaveTallyGameList.Remove(session);
            }
            session.GameStop = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            saveTallyGame.stopWatch(session);
            // Writes the whole saveTallyGame object, after stopWatch has taken the closed session,
            // as one new file under tally/saveTallyGame.
            SaveTongjiInfoToFile("tally/saveTallyGame", JsonConvert.SerializeObject(saveTallyGame));
        }
    }
}
