/*
 * Manages VR headset discovery and connection for one page. USB devices arrive through
 * HuaveiVR2Manager and network devices through ALVRListener, and both land in the shared
 * GlobalParameters.Instance.ALLWifiDevList; a 1.1-second timer prunes network entries once
 * IsTimeValid fails. Wired devices other than eSonic and eCMCCCM1 connect through
 * ConnectUseDevice, which installs a driver and launches the vrserver runtime. Network devices
 * connect through OnConnectPhoneClicked, NotifyWifiDevToStart and a ZMQ session that ends in
 * ImpOnSessionConnected. Connection state lives in GlobalParameters.Instance, the button state
 * changes only through ShowValrevioConnectUI, and once CurrentConnectIp is set a one-second
 * pool-thread timer polls the control socket to drive reconnects, disconnect detection and
 * statistics. OnLoaded must run before most handlers, because it sets the m_ViewModel they
 * dereference.
 */
using ALVR;
using log4net;
using GALVAFEN.VALREVIOUserControl.ToolWndUC;

using OBTAVEX;
using GALVAFEN.Common;
using GALVAFEN.CoreFiles;
using GALVAFEN.Dialogs;
using GALVAFEN.DataMode;
using GALVAFEN.DataRecords;
using GALVAFEN.DataRecords.SaveInfo;
using GALVAFEN.Model;
using GALVAFEN.RemoteDisplay;
using GALVAFEN.Utils;
using DravoRix;
using ValrevioWpfCommon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALVAFEN.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace GALVAFEN
{
    /// <summary>
    /// DevOperatPage.xaml 的交互逻辑
    /// </summary>
    public partial class DevOperatPage : UserControl, IDisposable
    {
        /// <summary>
        /// Polls every 1000 ms (set in USBDevOperatPage) for a vrserver process and flips the UI on
        /// each change; ConnectUseDevice starts it.
        /// </summary>
        private DispatcherTimer m_CheckSteamVrRunning = new DispatcherTimer();
        /// <summary>
        /// One-shot 10-second check armed after a wired connect: if no vrserver process exists by
        /// then, the connection is undone, and the tick handler stops the timer itself.
        /// </summary>
        private DispatcherTimer m_SteamVrTimeOut = new DispatcherTimer();
        /// <summary>
        /// Last vrserver presence seen by CheckSteamVRWork, so the UI and view model are touched
        /// only when presence changes, not on every tick.
        /// </summary>
        private bool m_BSteamVRRunning;
        /// <summary>
        /// Counts CheckDisConnect calls that got past the early returns. It resets only after
        /// passing 7, so the disconnect branch runs on every 8th such call, which need not be
        /// consecutive.
        /// </summary>
        private int m_DisConnectCount;

        private MainViewModel m_ViewModel;
        private bool m_HasNoticeUser;
        /// <summary>
        /// Counters for TCP sessions, ZMQ requests and ZMQ successes, logged as each step happens.
        /// </summary>
        ConnectStatistics m_ConnectStatistic = new ConnectStatistics();
        private EnvDetection m_EnvDetection = new EnvDetection();
        private SonicSocket m_SonicSocket = new SonicSocket();
        private ControlSocket m_ControlSocket = new ControlSocket();
        /// <summary>
        /// Fires every 1.1 s to run CheckTimeOutTimer, which drops network entries whose timestamps
        /// have gone stale.
        /// </summary>
        private DispatcherTimer m_RimoveTimer = new DispatcherTimer();
        /// <summary>
        /// 120-second search window; OnFindTabItemLoaded starts it and FindDevTimeOut stops it,
        /// switching to the failed view if nothing was found.
        /// </summary>
        private DispatcherTimer m_FindDevTimeout = new DispatcherTimer();
        /// <summary>
        /// Starts at 1; each OnConnectPhoneClicked takes the current value and then increments it,
        /// so the first click is logged as 1, the second as 2.
        /// </summary>
        private int m_ClickTimes = 1;
        /// <summary>
        /// Gates Phone_CollectionChanged: before OnLoaded finishes its setup, list changes only
        /// update DeviceCount.
        /// </summary>
        private bool m_IsLoaded;
        private ALVRListener m_AlvrListener;
        private HuaveiVR2Manager m_USBManager;
        /// <summary>
        /// A System.Threading.Timer rather than a DispatcherTimer, so ALVR_Tick runs on pool
        /// threads and must marshal UI work itself.
        /// </summary>
        private System.Threading.Timer m_AlvrTimer;
        /// <summary>
        /// Guards OnLoaded, because the Loaded event can fire again when the control re-enters the
        /// visual tree, and the handlers would otherwise be subscribed twice.
        /// </summary>
        private bool m_Loaded;
        /// <summary>
        /// This flag and the next two make each port check in UpdateDevice and ConnectPhone run
        /// once for the lifetime of the page, not once per device.
        /// </summary>
        private bool m_HasProtAudioChecked;
        private bool m_HasProtZmqChecked;
        private bool m_HasProt2Checked;
        private bool m_DriverConnect;
        /// <summary>
        /// While true, every UpdateClients poll that finds Connected not equal to "1" sends a fresh
        /// Connect command. User disconnect, a ZMQ session drop and OnRemoteReturnToUnity clear it.
        /// </summary>
        private bool m_NeedConnect;
        /// <summary>
        /// The next four counters are written from UpdateClientStatistics; each "1" field receives
        /// the same value as its partner.
        /// </summary>
        public int TotalPackets;
        public int PacketsLostTotal;
        public int TotalPackets1;
        public int PacketsLostTotal1;
        /// <summary>
        /// Re-entrancy guard for ConnectPhone. Its 3-second delay spans several one-second polls,
        /// and those polls must not stack further Connect commands.
        /// </summary>
        private bool m_isSendingConnectPhone;
        /// <summary>
        /// Game chosen for this connect. When it is non-null, ImpOnSessionConnected launches it
        /// instead of the default runtime; each OnConnectPhoneClicked overwrites it, null included.
        /// </summary>
        private ApplicationsItem m_NeedStartGameItem;
        /// <summary>
        /// Static, so it is shared by every instance. The latest non-unknown USB type lands here,
        /// and ConnectUseDevice installs the driver for it.
        /// </summary>
        private static EDevType CurrentType = EDevType.eUSBDevice;

        /// <summary>
        /// Device ID of the last network device a connect was started for. Disconnects clear it,
        /// and so does a session opening on a different device.
        /// </summary>
        private string m_AutoConnectWifiDevID { get; set; }

        public DevOperatPage()
        {
            LogHelper.Loginfo.Info("WifiDevOperatPage开始");
            InitializeComponent();
            LogHelper.Loginfo.Info("EButtonShowStatus.eDisConnected");
            // Puts the button in the disconnected look; ShowValrevioConnectUI returns at once if
            // the shared status already is eDisConnected.
            ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
            // Registers this page globally so other parts of the app can reach it through TheApp.
            TheApp.TheWifiDevPage = this;
            USBDevOperatPage();
            // Background thread, so its endless loop does not keep the process alive at exit.
            Thread m_SonicThread = new Thread(SonicSayHello)
            {
                IsBackground = true
            };
            m_SonicThread.Start();
            m_RimoveTimer.Interval = new TimeSpan(0, 0, 0, 0, 1100);
            m_RimoveTimer.Tick += CheckTimeOutTimer;
            // Only configured here; the countdown begins in OnFindTabItemLoaded.
            m_FindDevTimeout.Interval = new TimeSpan(0, 0, 120);
            m_FindDevTimeout.Tick += FindDevTimeOut;
            LogHelper.Loginfo.Info("WifiDevOperatPage结束");
        }

        /// <summary>
        /// Limits the router tip to one showing per page lifetime.
        /// </summary>
        private bool _hasShowJiasuTip = false;

        /// <summary>
        /// Sends a hello once a second for as long as the process lives, but only while the USB
        /// manager reports an eSonic or eCMCCCM1 device. m_USBManager stays null until
        /// InitDevListeners runs, so the loop idles until then.
        /// </summary>
        private void SonicSayHello()
        {
            while (true)
            {
                if (m_USBManager != null && (m_USBManager.m_EUType == EDevType.eSonic || m_USBManager.m_EUType == EDevType.eCMCCCM1))
                {
                    try
                    {
                        // Exceptions thrown synchronously here are swallowed so one failure cannot
                        // end the loop.
                        m_SonicSocket.PcSayHelloAsync();
                    }
                    catch (Exception)
                    {
                    }
                }
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Only wires the two vrserver timers; neither one starts here.
        /// </summary>
        public void USBDevOperatPage()
        {
            m_CheckSteamVrRunning.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            m_CheckSteamVrRunning.Tick += CheckSteamVRWork;
            m_SteamVrTimeOut.Interval = new TimeSpan(0, 0, 0, 10, 0);
            m_SteamVrTimeOut.Tick += CheckSteamVrTimeOut;
            ValrevioDevice.StartFixTopWndAlpha();
            LogHelper.Loginfo.Info("USBDevOperatPage结束");
        }

        /// <summary>
        /// Maps vrserver appearing or vanishing to connected (tab index 1) or disconnected (tab
        /// index 0). m_ViewModel must already be set by OnLoaded.
        /// </summary>
        void CheckSteamVRWork(object sender, EventArgs e)
        {
            // The process name is given without its extension, as GetProcessesByName expects.
            bool bRunning = Process.GetProcessesByName("vrserver").Length != 0;
            if (m_BSteamVRRunning != bRunning)
            {
                m_BSteamVRRunning = bRunning;
                if (m_BSteamVRRunning)
                {
                    ShowValrevioConnectUI(EButtonShowStatus.eConnected);
                    m_ViewModel.BTcpConnected = true;
                    GlobalParameters.Instance.ShowSelectedIndex = 1;
                }
                else
                {
                    ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
                    m_ViewModel.BTcpConnected = false;
                    GlobalParameters.Instance.ShowSelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Runs once, 10 seconds after a wired connect. If vrserver still has not started, the
        /// virtual_display process is stopped and the UI reverts; either way the timer stops.
        /// </summary>
        void CheckSteamVrTimeOut(object sender, EventArgs e)
        {
            if (Process.GetProcessesByName("vrserver").FirstOrDefault() == null)
            {
                CommonHelper.StopProcessByName("virtual_display");
                ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
                m_ViewModel.BTcpConnected = false;
            }
            m_SteamVrTimeOut.Stop();
        }

        #region USB部分
        /// <summary>
        /// Runs the whole wired connect on a pool thread. The order is hand drivers, head origin,
        /// driver install for CurrentType, screen mode, logging flags, runtime launch, then the UI
        /// update and statistics. A failed driver install returns early, but only after the
        /// vrserver poll timer has started.
        /// </summary>
        public async Task ConnectUseDevice()
        {
            await Task.Run(() =>
            {
                try
                {
                    SteamVRSettingManager.CheckMutiHandDriver();
                    SteamVRSettingManager.CheckEnableValrevioHand();
                    // The same first-data flag and 1000,1000,1000 head origin are set for network
                    // sessions in ImpOnSessionConnected.
                    ValrevioManager.IsFirstData = true;
                    m_CheckSteamVrRunning.Start();
                    ValrevioDevice.SetHeadOriginPosition(1000f, 1000f, 1000f);
                    // CurrentType comes from the last OnUsbConnectedWork call, or stays eUSBDevice
                    // if none happened.
                    EDriverError result = TheApp.TheDriverManager.InstallDriver(CurrentType);
                    if (result != EDriverError.eSuccess)
                    {
                        LogHelper.Loginfo.Info("写入驱动路径失败" + result.ToString());
                        return;
                    }
                    SteamVRSettingManager.CheckEnableValrevioServerDriver();
                    ClickConnect connect = null;

                    // Only PSVR and eGalvorioGlass switch to screen mode 2. A failure is logged
                    // and the connect continues.
                    if (m_USBManager.m_EUType == EDevType.ePSVRDevice || m_USBManager.m_EUType == EDevType.eGalvorioGlass)
                    {
                        try
                        {
                            ScreenHelper.SetScreenMode(2);
                        }
                        catch (Exception err1)
                        {
                            Console.WriteLine("设置为扩展屏幕失败");
                            LogHelper.WriteLog("设置为扩展屏幕失败", err1);
                        }
                    }

                    // Packet-loss logging is turned on here; ConDisConnectSteamVR and
                    // ActionDisConnect turn it off again.
                    ValrevioDevice.SetConfig_Bool("bLogPackLost", true);
                    CommonHelper.RegisterDisableFullWnd();
                    SteamVRSettingManager.ExcuteClickProcess();

                    try
                    {
                        // A launch failure is only logged; m_SteamVrTimeOut then notices after 10
                        // s that vrserver never appeared and reverts the UI.
                        Process.Start("steam://rungameid/250820");
                    }
                    catch (Exception err2)
                    {
                        LogHelper.WriteLog("启动SteamVR失败", err2);
                        Console.WriteLine("启动SteamVR失败");
                    }

                    m_SteamVrTimeOut.Start();
                    ShowValrevioConnectUI(EButtonShowStatus.eConnected);
                    m_ViewModel.BTcpConnected = true;
                    // Both tally clients receive the device name derived from the USB manager
                    // type.
                    TheApp.TheSaveTallyHttpClient.saveTallyGame.ConnectSetValue(CommonHelper.GetDeviceName(m_USBManager.m_EUType));
                    TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.ConnectSetValue(CommonHelper.GetDeviceName(m_USBManager.m_EUType));
                    // Builds a click record of type connect for statistics, with the channel and
                    // equipment name taken from the USB type.
                    connect = new ClickConnect()
                    {
                        macip = CommonFun.GetMacAddr(),
                        userid = DataStatistics.Instance.UserId,
                        clicktime = CommonFun.GetNowFullString(),
                        buttontype = (int)ButtonTypes.connect,
                        totalid = DataStatistics.Instance.StatisticsTotalId,
                        channel = (int)CommonHelper.GetEquipmentTypes(m_USBManager.m_EUType),
                        equipmenttype = CommonHelper.GetDeviceName(m_USBManager.m_EUType),
                    };
                    DataStatistics.Instance.SaveConnect(connect, 1);
                }
                catch (Exception err1)
                {
                    LogHelper.Logerror.Error("连接有线设备失败", err1);
                }
            });
        }

        /// <summary>
        /// Wired disconnect on a pool thread. It dumps the run debug data as JSON, turns
        /// packet-loss logging off, kills the runtime, resets the UI and sends the equipment tally.
        /// Any exception is logged, and the steps after it are skipped.
        /// </summary>
        public async Task ConDisConnectSteamVR()
        {
            await Task.Run(() =>
            {
                try
                {
                    ResultHandData rhd = ValrevioDevice.GetRunDbgData();
                    string sDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); ;
                    string strPath = sDataPath + "/" + CommonHelper.ExeName + "/ResultHandData.json";
                    // The file is created empty first when absent, then overwritten. If the folder
                    // under LocalApplicationData does not exist, the calls throw and the catch
                    // skips the rest of the disconnect.
                    if (!File.Exists(strPath))
                    {
                        FileStream file = new FileStream(strPath, FileMode.Create, FileAccess.ReadWrite);
                        file.Close();
                    }
                    File.WriteAllText(strPath, JsonConvert.SerializeObject(rhd));
                    ValrevioDevice.SetConfig_Bool("bLogPackLost", false);
                    CommonFun.KillSteamVR();
                    ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
                    m_ViewModel.BTcpConnected = false;
                    TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.SendsaveTallyEquipment1();
                }
                catch (Exception error)
                {
                    LogHelper.Logerror.Error("断开有线设备的时候出错", error);
                }
            });
        }


        #endregion

        /// <summary>
        /// Creates both discovery sources. USB events go to OnUsbConnectedWork and network
        /// discoveries go to OnDevUpdate; both feed UpdateDevice on the UI thread.
        /// </summary>
        public void InitDevListeners()
        {
            m_USBManager = new HuaveiVR2Manager();
            m_USBManager.OnUsbConnected += OnUsbConnectedWork;
            m_USBManager.BeginSearch();
            m_AlvrListener = new ALVRListener();
            m_AlvrListener.StartLisenter();
            m_AlvrListener.StartDiscover();
            m_AlvrListener.TheConncet += OnDevUpdate;
            // Network delay tests call the listener's lag measurement through this event.
            NetworkDelay.CreateInstance().TestTime += m_AlvrListener.TestTimeLagToClient;
        }
        /// <summary>
        /// Whenever the shared tab index returns to 0, the 120-second search timer and the
        /// searching animation restart.
        /// </summary>
        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShowSelectedIndex")
            {
                if (GlobalParameters.Instance.ShowSelectedIndex == 0)
                {
                    OnFindTabItemLoaded(null, null);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. eUnknown means unplugged and removes the first USB entry.
        /// Any other type becomes the static CurrentType that ConnectUseDevice installs a driver
        /// for.
        /// </summary>
        private void OnUsbConnectedWork(EDevType eDevType)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                LogHelper.Loginfo.Info($"0817---1----{eDevType}");
                LogHelper.Loginfo.Info("设备为" + eDevType.ToString());
                string strShowName = "";
                // eUnknown means the device was unplugged; any other type adds or refreshes a
                // synthetic USB entry.
                if (eDevType != EDevType.eUnknown)
                {
                    EWifiRemoteDevType eWifiDevType = EWifiRemoteDevType.eUnkown;
                    CurrentType = eDevType;
                    if (eDevType == EDevType.eSonic)
                    {
                        // Only these two types get proxy files pushed; they later connect through
                        // the loopback ZMQ path, not ConnectUseDevice.
                        AdbHelper.PushProxyFilesAsync();
                        eWifiDevType = EWifiRemoteDevType.eSonic;
                        strShowName = "Sonic";
                    }
                    else if (eDevType == EDevType.eCMCCCM1)
                    {
                        AdbHelper.PushProxyFilesAsync();
                        eWifiDevType = EWifiRemoteDevType.eCMCCCM1;
                        strShowName = "CMCC-CM1";
                    }
                    else
                    {
                        // Any type that reaches this branch and is not eUSBDevice is shown as
                        // PSVR.
                        strShowName = eDevType == EDevType.eUSBDevice ? this.FindResource("VR2").ToString() : "PSVR";
                        LogHelper.Loginfo.Info("设备为非VRGlass");
                    }
                    WifiDeviceInfo info = new WifiDeviceInfo()
                    {
                        StrShowName = strShowName,
                        IsUsbDefice = true,
                        DevType = eDevType,
                        WifiDevType = eWifiDevType,
                        StrValrevioDevIP = "127.0.0.1",
                        ALVRVersion = 18,
                        PNS = new DataMode.PhoneNameStruct() { channel = "Sonic", ALVRcode = "18", noloSupport = "1" }
                    };
                    // Already on the UI thread, so OnDevUpdate's Dispatcher.Invoke runs
                    // UpdateDevice inline.
                    OnDevUpdate(info);
                }
                else
                {
                    // Only the first USB entry is removed, even if the list holds more than one.
                    if (GlobalParameters.Instance.ALLWifiDevList.Any(p => p.IsUsbDefice))
                    {
                        WifiDeviceInfo oldInfo = GlobalParameters.Instance.ALLWifiDevList.First(p => p.IsUsbDefice);
                        GlobalParameters.Instance.ALLWifiDevList.Remove(oldInfo);
                    }
                }
            }));
        }

        /// <summary>
        /// Runs its setup once: it binds the view model, hooks list changes, installs the network
        /// driver when vrserver is not running, starts the prune timer and the one-second poll,
        /// subscribes to ZMQ session events, then applies the current list state and starts the
        /// search.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            LogHelper.Loginfo.Info("DevOperationPageLoaded  开始");
            if (m_Loaded)
            {
                LogHelper.Loginfo.Info("DevOperationPage already loaded");
                return;
            }
            m_Loaded = true;
            // If DataContext is not a MainViewModel, this yields null and the next line throws.
            m_ViewModel = DataContext as MainViewModel;
            m_ViewModel.DeviceCount = GlobalParameters.Instance.ALLWifiDevList.Count;
            GlobalParameters.Instance.ALLWifiDevList.CollectionChanged += Phone_CollectionChanged;
            // The driver is installed only while vrserver is not running.
            if (!CommonFun.BVrServerRunning())
            {
                EDriverError result = TheApp.TheDriverManager.InstallDriver(EDevType.eWifiDevice);
                if (result != EDriverError.eSuccess)
                {
                    LogHelper.Loginfo.Info("OnLoaded InstallDriver Error:" + result);
                }
            }
            // Starts pruning stale network devices every 1.1 s.
            m_RimoveTimer.Start();
            // First ALVR_Tick after 1 s, then one every second.
            m_AlvrTimer = new System.Threading.Timer(ALVR_Tick, null, 1000, 1000);
            // The retry button on the failure window reruns the same change-channel flow.
            View.YunJiaSu.JiaSuFail.CreateInstance().ReTrybtn += YunJiaSu_Run;
            m_IsLoaded = true;
            // Called with null arguments to apply the list's current contents right away;
            // m_IsLoaded is already true, so the full branch runs.
            Phone_CollectionChanged(null, null);
            GlobalParameters.Instance.PropertyChanged += Instance_PropertyChanged;
            ZMQSession.Instance.ASessionDisConnected += OnZmqSessionDisConnected;
            ZMQSession.Instance.ASessionConnected += OnEnterToUnity;
            ZMQSession.Instance.LowNetReceived += Instance_LowNetReceived;
            OnFindTabItemLoaded(null, null);
            LogHelper.Loginfo.Info("DevOperationPageLoaded  结束");
        }

        /// <summary>
        /// Runs a network test only when the selected device is the one currently connected, and
        /// does it on a pool thread so the event source is not held.
        /// </summary>
        private void Instance_LowNetReceived()
        {
            if (!string.IsNullOrEmpty(GlobalParameters.Instance.CurrentConnectIp))
            {
                if (m_ViewModel.SelectedDevice != null)
                {
                    if (m_ViewModel.SelectedDevice.StrValrevioDevIP == GlobalParameters.Instance.CurrentConnectIp)
                    {
                        ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
                        {
                            ALVRListener.TestNetworkPerformance(m_ViewModel.SelectedDevice, true, true);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Receives the raw GetStat reply text before UpdateClientStatistics parses it.
        /// </summary>
        public Action<string> A_OnNewData;
        /// <summary>
        /// Runs on a pool thread, because the router query blocks. If the device sits behind an
        /// accelerated router, the tip is shown at most once, and only if that device is still
        /// selected when the dispatcher runs the action.
        /// </summary>
        private void CheckRoter(object args)
        {
            if (m_ViewModel != null)
            {
                if (args is WifiDeviceInfo)
                {
                    WifiDeviceInfo info = (WifiDeviceInfo)args;
                    string strIP = info.StrValrevioDevIP;
                    long tick = DateTime.Now.Ticks;
                    LogHelper.Loginfo.Info(string.Format("zmq 开始判断{0}是否连接到R1路由器 开始时间{1}", strIP, tick));
                    info.IsAcceleratedRouter = CommonHelper.cli.IsAcceleratedRouter(strIP);
                    LogHelper.Loginfo.Info(string.Format("zmq 开始判断{0}是否连接到R1路由器 开始时间{1}  result={2} 结束", strIP, tick, info.IsAcceleratedRouter));
                    // The flag is read here without the dispatcher and read again inside the
                    // action, so two quick discoveries cannot both show the tip.
                    if (info.IsAcceleratedRouter)
                    {
                        if (_hasShowJiasuTip == false)
                        {
                            Action action = () =>
                            {
                                if (info.IsAcceleratedRouter)//20210618 关于用户实际使用过程中使用了两个R1  所以再判断一次
                                {
                                    if (_hasShowJiasuTip == false && m_ViewModel.SelectedDevice == info)
                                    {
                                        _hasShowJiasuTip = true;
                                        // The flag is set even when the user setting hides the
                                        // tip, so no later device tries again.
                                        if (Properties.Settings.Default.YunJiaSuTip)
                                        {
                                            View.YunJiaSu.JiaSuTip.CreateInstance().Show();
                                        }
                                    }
                                }
                            };
                            Dispatcher.Invoke(action);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The position number is only a log tag: 0 means empty list, 1 means search timeout, 2
        /// means list changed, and 22 means timeout with devices.
        /// </summary>
        private void PrintDeviceList(int position)
        {
            StringBuilder sb = new StringBuilder($"{position} 设备列表为： ");
            foreach (WifiDeviceInfo item in GlobalParameters.Instance.ALLWifiDevList)
            {
                sb.AppendLine(item.StrValrevioDevIP);
            }
            LogHelper.Loginfo.Info(sb.ToString());
        }
        /// <summary>
        /// Keeps DeviceCount, the shared tab index and the selection in step with the list. An
        /// empty list shows the searching view at index 0; a non-empty one shows index 2 and
        /// auto-selects when there is only one device.
        /// </summary>
        private void Phone_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (m_ViewModel != null)
            {
                m_ViewModel.DeviceCount = GlobalParameters.Instance.ALLWifiDevList.Count;
            }
            GlobalParameters.Instance.ShowSelectedIndex = GlobalParameters.Instance.ShowSelectedIndex;
            // Before OnLoaded sets m_IsLoaded, only the count and index lines above run.
            if (!m_IsLoaded)
            {
                return;
            }
            if (GlobalParameters.Instance.ALLWifiDevList.Count == 0)
            {
                LogHelper.Loginfo.Info("Phone_CollectionChanged ConnectStepTabList.SelectedIndex = 0;");
                GlobalParameters.Instance.ShowSelectedIndex = 0;
                m_ViewModel.ImageState = ImageStates.Searching;
                PrintDeviceList(0);
            }
            else
            {
                LogHelper.Loginfo.Info("Phone_CollectionChanged ConnectStepTabList.SelectedIndex = 2;");
                GlobalParameters.Instance.ShowSelectedIndex = 2;
                PrintDeviceList(2);
                // With exactly one device it becomes the selection. With more, the current
                // selection is kept.
                if (GlobalParameters.Instance.ALLWifiDevList.Count == 1)
                {
                    LogHelper.Loginfo.Info("Phone_CollectionChanged WifiDevComBox.SelectedIndex = 0;");
                    m_ViewModel.SelectedDevice = GlobalParameters.Instance.ALLWifiDevList.First();
                    LogHelper.Loginfo.Info($"当前选中项为：{m_ViewModel.SelectedDevice}");
                }

                // 不确定原因 偶尔会sleececeteddevice为空，增加兜底逻辑
                if (m_ViewModel.SelectedDevice == null)
                {
                    LogHelper.Loginfo.Warn("20210512 debug。 做一个补救");
                    // Fallback when the selection is still null: picks the first device. The list
                    // is non-empty here, so this is not null.
                    m_ViewModel.SelectedDevice = GlobalParameters.Instance.ALLWifiDevList.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Sends the saved SetAudio setting as a 0401 message with body {"AudioConfig": value}, but
        /// only while connected and ZMQ is supported.
        /// </summary>
        public void SetAudioConfig(string Config)
        {
            if (m_ViewModel != null && m_ViewModel.BTcpConnected)
            {
                if (GlobalParameters.Instance.IsSupportZMQ)
                {
                    string audioConfig = Properties.Settings.Default.SetAudio.ToString();
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic["AudioConfig"] = audioConfig;
                    string body = JsonConvert.SerializeObject(dic);
                    CommonHelper.cli.SendDirect("0401", body);
                }
            }
        }
        /// <summary>
        /// One-shot end of the 120-second search. With no devices it shows the failed view at index
        /// 1; otherwise it shows the device view at index 2.
        /// </summary>
        private void FindDevTimeOut(object sender, EventArgs e)
        {
            m_FindDevTimeout.Stop();
            if (GlobalParameters.Instance.ALLWifiDevList.Count == 0)
            {
                LogHelper.Loginfo.Info("FindDevTimeOut ConnectStepTabList.SelectedIndex = 1;");
                GlobalParameters.Instance.ShowSelectedIndex = 1;
                m_ViewModel.ImageState = ImageStates.SearchFailed;
                PrintDeviceList(1);
            }
            else
            {
                LogHelper.Loginfo.Info("FindDevTimeOut ConnectStepTabList.SelectedIndex = 2;");
                GlobalParameters.Instance.ShowSelectedIndex = 2;
                PrintDeviceList(22);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread every second via System.Threading.Timer. UI changes reach
        /// the dispatcher only through ShowValrevioConnectUI, which invokes onto it.
        /// </summary>
        private void ALVR_Tick(object sender)
        {
            // Updates the control socket before the poll reads its Connected state.
            m_ControlSocket.Update();
            UpdateClients();
        }
        /// <summary>
        /// Reconnects automatically after an unexpected drop. The cli must report a non-normal
        /// state for this exact IP with LastConnection under 300, and the device's net version must
        /// be at least 2. It is called from UpdateDevice right after the device is added, because
        /// it looks the device up in the list.
        /// </summary>
        public void CheckIfReConnect(string devIp)
        {
            string result = CommonHelper.cli.IsUnexpectedDisconnect();
            LogHelper.Loginfo.Info("cli.IsUnexpectedDisconnect : " + result);
            IsUnexpectedDisconnectResult isUnexpectedDisconnectResult = JsonConvert.DeserializeObject<IsUnexpectedDisconnectResult>(result);
            // Example: State "lost", DestIP equal to devIp and LastConnection 120 pass this test;
            // LastConnection 300 or State "normal" do not.
            if (isUnexpectedDisconnectResult.State != "normal" && isUnexpectedDisconnectResult.DestIP == devIp && isUnexpectedDisconnectResult.LastConnection < 300)
            {
                //断开重连时判断一下通信版本
                LogHelper.Loginfo.Info("断开重连时判断一下通信版本");
                int version = CommonHelper.SupportNetVersion(devIp);
                LogHelper.Loginfo.Info($"断开重连时判断一下通信版本 {version}");
                if (version < 2)
                {
                    return;
                }

                foreach (WifiDeviceInfo item in GlobalParameters.Instance.ALLWifiDevList)
                {
                    if (item.StrValrevioDevIP == devIp)
                    {
                        m_ViewModel.SelectedDevice = item;
                        LogHelper.Loginfo.Info($"当前选中项为：{m_ViewModel.SelectedDevice}");
                        LogHelper.Loginfo.Info("断开重连    m_ViewModel.SelectedDevice: " + devIp);
                        break;
                    }
                }
                // Goes through the full click flow, dialogs and checks included, with no game
                // item.
                OnConnectPhoneClicked();
                LogHelper.Loginfo.Info("断开重连  OnConnectPhoneClicked: " + result);
            }
        }

        /// <summary>
        /// Looks for an existing network entry with the same device ID and copies in its activity
        /// and timestamp. That refresh is what keeps IsTimeValid true in CheckTimeOutTimer. Returns
        /// false when there is no match.
        /// </summary>
        private bool RefreshDevList(WifiDeviceInfo devinfo)
        {
            foreach (WifiDeviceInfo item in GlobalParameters.Instance.ALLWifiDevList)
            {
                // USB entries are skipped, so a network discovery never refreshes them.
                if (item.IsUsbDefice)
                {
                    continue;
                }

                if (item.GetDevID() == devinfo.GetDevID())
                {
                    item.PNS.activity = devinfo.PNS.activity;
                    item.TimeStampmilliSecond = devinfo.TimeStampmilliSecond;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Runs on the UI thread through OnDevUpdate and always refreshes known entries first.
        /// While a connection exists or is in progress, new devices are added only when they match
        /// CurrentConnectIp. While only CurrentConnectingIp is set, no new device is added at all.
        /// </summary>
        public void UpdateDevice(WifiDeviceInfo devinfo)
        {
            bool exist = RefreshDevList(devinfo);
            if (!string.IsNullOrEmpty(GlobalParameters.Instance.CurrentConnectIp) || !string.IsNullOrEmpty(GlobalParameters.Instance.CurrentConnectingIp))
            {
                if (devinfo.StrValrevioDevIP == GlobalParameters.Instance.CurrentConnectIp)
                {
                    if (!exist)
                    {
                        LogHelper.Loginfo.Info("已经连接，但是未在设备列表，则添加" + devinfo.StrValrevioDevIP);
                        GlobalParameters.Instance.ALLWifiDevList.Add(devinfo);
                        m_ViewModel.SelectedDevice = devinfo;
                        LogHelper.Loginfo.Info($"当前选中项为：{m_ViewModel.SelectedDevice}");
                    }
                }
            }
            else
            {
                // Not connected and not known: USB devices go to the front and become the
                // selection; network devices run their checks and are appended.
                if (!exist)
                {
                    if (devinfo.IsUsbDefice)
                    {
                        GlobalParameters.Instance.ALLWifiDevList.Insert(0, devinfo);
                        m_ViewModel.SelectedDevice = devinfo;
                    }
                    else
                    {
                        // The first network device discovered triggers the UDP audio port check,
                        // if audio listening is on, and the ZMQ port check. Later devices skip
                        // both.
                        if (!m_HasProtAudioChecked && GlobalParameters.Instance.AudioListening)
                        {
                            m_HasProtAudioChecked = true;
                            ALVRListener.NotifyAdroidCheckPcPort(devinfo.StrValrevioDevIP, "udp", ServerConfig.Instance.DriverConfig.ReceiveAudioPort);
                        }
                        if (!m_HasProtZmqChecked)
                        {
                            m_HasProtZmqChecked = true;
                            ALVRListener.NotifyAdroidCheckPcPort(devinfo.StrValrevioDevIP, "zmq", ServerConfig.Instance.DriverConfig.ZmqPort);
                        }
                        ALVRListener.TestNetworkPerformance(devinfo, true, false);
                        LogHelper.Loginfo.Info("添加设备到列表中 " + devinfo.ALVRConnetIP + " " + devinfo.StrValrevioDevIP);
                        // 获取当前设备是否部署了R1路由器，需要显示提示信息
                        ThreadPool.QueueUserWorkItem(new WaitCallback(CheckRoter), devinfo);
                        // Add raises Phone_CollectionChanged, which may select this device before
                        // CheckIfReConnect looks it up.
                        GlobalParameters.Instance.ALLWifiDevList.Add(devinfo);
                        CheckIfReConnect(devinfo.StrValrevioDevIP);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the list backwards so RemoveAt does not shift entries still to be visited. An
        /// entry is dropped only if it is a network entry with an invalid timestamp that is not the
        /// connected IP, the connecting IP or the channel-change IP.
        /// </summary>
        private void CheckTimeOutTimer(object sender, EventArgs e)
        {
            if (GlobalParameters.Instance.ALLWifiDevList.Count == 0)
            {
                return;
            }
            long ticks = DateTime.Now.Ticks;
            for (int i = GlobalParameters.Instance.ALLWifiDevList.Count - 1; i >= 0; i--)
            {
                WifiDeviceInfo wifiDevInfo = GlobalParameters.Instance.ALLWifiDevList[i];
                if (!wifiDevInfo.IsUsbDefice && !wifiDevInfo.IsTimeValid(ticks))
                {
                    if (string.IsNullOrEmpty(GlobalParameters.Instance.CurrentConnectIp) || GlobalParameters.Instance.CurrentConnectIp != wifiDevInfo.StrValrevioDevIP)
                    {
                        if (string.IsNullOrEmpty(GlobalParameters.Instance.CurrentConnectingIp) || GlobalParameters.Instance.CurrentConnectingIp != wifiDevInfo.StrValrevioDevIP)
                        {
                            if (string.IsNullOrEmpty(GlobalParameters.Instance.ChangeChannelIp) || GlobalParameters.Instance.ChangeChannelIp != wifiDevInfo.StrValrevioDevIP)
                            {
                                // When the removed entry was selected, the selection moves to the
                                // first remaining entry, or to null if none is left.
                                if (GlobalParameters.Instance.ALLWifiDevList[i] == m_ViewModel.SelectedDevice)
                                {
                                    GlobalParameters.Instance.ALLWifiDevList.RemoveAt(i);
                                    m_ViewModel.SelectedDevice = GlobalParameters.Instance.ALLWifiDevList.FirstOrDefault();
                                }
                                else
                                {
                                    GlobalParameters.Instance.ALLWifiDevList.RemoveAt(i);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Marshals discoveries onto the UI thread, because list changes fire handlers that touch
        /// the view model. Invoke blocks the caller until UpdateDevice finishes.
        /// </summary>
        private void OnDevUpdate(WifiDeviceInfo devinfo)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                UpdateDevice(devinfo);
            }));
        }
        /// <summary>
        /// Called from the poll when the link looks down. It does nothing during the 30-second
        /// connect wait or with no selection. On the 8th counted call, if the UI says connected and
        /// vrserver is gone, it stops ALVR and disconnects; then it forces the disconnected UI and
        /// clears the connecting IP.
        /// </summary>
        private void CheckDisConnect()
        {
            if (m_IsWateConnecting)
            {
                LogHelper.Loginfo.Info("return by wateConnecting");
                return;
            }
            WifiDeviceInfo DevItem = m_ViewModel.SelectedDevice;
            if (DevItem == null)
            {
                LogHelper.Loginfo.Info("return by item is null");
                return;
            }
            m_DisConnectCount++;
            if (m_DisConnectCount > 7)
            {
                // Both conditions must hold for the teardown; the UI reset further down runs on
                // the 8th call regardless.
                if (m_CurrentConnectStatus == EButtonShowStatus.eConnected && !CommonFun.BVrServerRunning())
                {


                    // Used only to label the log lines of this sequence.
                    int disconnectCount = 5;
                    LogHelper.Loginfo.Info($"vrserver进程结束 ----1/{disconnectCount}");
                    LogHelper.Loginfo.Info($"vrserver进程结束 ----2/{disconnectCount}");
                    // Devices without VALREVIO support fall back to USB data mode after a
                    // disconnect.
                    if (!DevItem.bVALREVIOSuport())
                    {
                        LogHelper.Loginfo.Info("EnableUsbDataMode begin 3");
                        ValrevioDevice.EnableUsbDataMode();
                        GlobalParameters.Instance.IsUsbMode = true;
                        LogHelper.Loginfo.Info("EnableUsbDataMode end 3");
                    }
                    // Stops ALVR on the device through the cli and then drops the cli connection.
                    if (GlobalParameters.Instance.IsSupportZMQ)
                    {
                        LogHelper.Loginfo.Info($"vrserver进程结束 ----3/{disconnectCount}");
                        string result = CommonHelper.cli.StopALVR();
                        LogHelper.Loginfo.Info("zmq 调用stopalvr 返回值 " + result);
                        CliWrapper.Disconnect();
                    }
                    LogHelper.Loginfo.Info($"vrserver进程结束 ----4/{disconnectCount}");
                    LogHelper.Loginfo.Info("StateChange 连接到断开");
                    m_AutoConnectWifiDevID = "";
                    LogHelper.Loginfo.Info("设置AutoConnectWifiDevID=" + m_AutoConnectWifiDevID);
                    // The argument 3 only tags the log; DisConnectPhone is async void, so this
                    // does not wait for it.
                    DisConnectPhone(3);
                    LogHelper.Loginfo.Info($"vrserver进程结束 ----5/{disconnectCount}");
                }
                if (m_CurrentConnectStatus != EButtonShowStatus.eDisConnected)
                {
                    LogHelper.Loginfo.Info("EButtonShowStatus.eDisConnected");
                    ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
                }
                // Clearing the connecting IP lets CheckTimeOutTimer prune that device again and
                // lets UpdateDevice add new devices.
                GlobalParameters.Instance.CurrentConnectingIp = null;
                m_DisConnectCount = 0;
            }
        }

        /// <summary>
        /// Pool-thread poll body. It does nothing without CurrentConnectIp. A closed socket counts
        /// toward CheckDisConnect. Otherwise it sends GetConfig, parses the reply with ParsePacket,
        /// and acts on the Connected key.
        /// </summary>
        private async void UpdateClients()
        {
            if (GlobalParameters.Instance.CurrentConnectIp == null)
            {
                return;
            }
            if (!m_ControlSocket.Connected)
            {
                LogHelper.Loginfo.Info("controlSocket disconnected");

                CheckDisConnect();
                TheApp.TheValrevioManager.EnableZMQData(false);
                return;
            }
            // An empty reply ends this poll without changing any state.
            string result = await m_ControlSocket.SendCommand("GetConfig");
            if (result == "")
            {
                LogHelper.Loginfo.Info("GetConfig is Emputy");
                return;
            }
            Dictionary<string, string> dict = ParsePacket(result);
            if (!dict.ContainsKey("Connected"))
            {
                LogHelper.Loginfo.Info("Not Contain Key 'Connected'");
                return;
            }
            // Only the exact string "1" counts as connected; any other value, such as "0", takes
            // the else branch.
            if (dict["Connected"] == "1")
            {
                TheApp.TheValrevioManager.EnableZMQData(true);
                // An eDisConnecting state is left alone, so a user disconnect in progress is not
                // flipped back to connected.
                if (m_CurrentConnectStatus != EButtonShowStatus.eDisConnecting && m_CurrentConnectStatus != EButtonShowStatus.eConnected)
                {
                    LogHelper.Loginfo.Info("EButtonShowStatus.eConnected");
                    ShowValrevioConnectUI(EButtonShowStatus.eConnected);
                    GlobalParameters.Instance.CurrentConnectingIp = null;
                }
                UpdateClientStatistics();
            }
            else
            {
                // Disconnect counting starts only after the UI has reached connected or
                // disconnecting; a device that never connected is just retried below.
                if (m_CurrentConnectStatus == EButtonShowStatus.eConnected || m_CurrentConnectStatus == EButtonShowStatus.eDisConnecting)
                {
                    CheckDisConnect();
                }
                TheApp.TheValrevioManager.EnableZMQData(false);
                WifiDeviceInfo DevItem = m_ViewModel.SelectedDevice;
                if (DevItem != null && m_NeedConnect)
                {

                    DevItem.ALVRConnetIP = $"{DevItem.StrValrevioDevIP}:{DevItem.GetRemoteAlvrPort}";
                    ToolWndViewModel.CreateInstance().DeviceIp = DevItem.StrValrevioDevIP;
                    ToolWndViewModel.CreateInstance().DeviceName = DevItem.GetDevItemName();
                    ConnectPhone(DevItem);
                }
            }
        }

        /// <summary>
        /// Sends GetStat and reads lines of the form "Key value". Two packet counters feed the
        /// public fields, and three latencies (TotalLatency, TransportLatency, DecodeLatency) go to
        /// the ScreenProjectionStatistics watchers. Lines without a space, unknown keys and values
        /// that do not parse are ignored.
        /// </summary>
        private async void UpdateClientStatistics()
        {
            string result = await m_ControlSocket.SendCommand("GetStat");
            try
            {
                // Subscribers get the raw text before parsing; a null reply reaches them and then
                // throws in Split, and the catch logs it.
                A_OnNewData?.Invoke(result);
                string[] infos = result.Split("\n".ToCharArray());
                foreach (string item in infos)
                {
                    // Splits on the first space only, so the value keeps its own spaces.
                    string[] keyvalue = item.Split(" ".ToCharArray(), 2);
                    if (keyvalue.Length > 1)
                    {
                        string key = keyvalue[0];
                        switch (key)
                        {
                            case "TotalPackets":
                                // The "Packets" suffix is stripped before parsing. For "3000
                                // Packets" the text left is "3000 ", which int.TryParse accepts
                                // because trailing whitespace is allowed by default.
                                if (int.TryParse(keyvalue[1].Replace("Packets", ""), out int totalPackets))
                                {
                                    TotalPackets = totalPackets;
                                    TotalPackets1 = totalPackets;
                                }
                                continue;
                            case "PacketsLostTotal":
                                if (int.TryParse(keyvalue[1].Replace("Packets", ""), out int lostPackets))
                                {
                                    PacketsLostTotal = lostPackets;
                                    PacketsLostTotal1 = lostPackets;
                                }
                                continue;
                            case "TotalLatency":
                                // Example: "TotalLatency 12.5ms" becomes "12.5" and feeds 12.5 to
                                // RenderWatcher.
                                if (double.TryParse(keyvalue[1].Replace("ms", ""), out double renderTime))
                                {
                                    ScreenProjectionStatistics.Instance.RenderWatcher.Watch(renderTime);
                                }
                                continue;
                            case "TransportLatency":
                                if (double.TryParse(keyvalue[1].Replace("ms", ""), out double transportTime))
                                {
                                    ScreenProjectionStatistics.Instance.TransportExceptionWatcher.Watch(transportTime);
                                }
                                continue;
                            case "DecodeLatency":
                                if (double.TryParse(keyvalue[1].Replace("ms", ""), out double decodeTime))
                                {
                                    ScreenProjectionStatistics.Instance.DecodeExceptionWatcher.Watch( decodeTime);
                                }
                                continue;
                            default:
                                continue;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Logerror.Error("GetStat 返回值解析出错", e);
            }
        }
        /// <summary>
        /// Sends "Connect ip:port" to the control socket after a fixed 3-second delay, and only
        /// when the device's version check passes. Only a reply of exactly "OK\n" sets
        /// m_DriverConnect. Concurrent calls return at once while one is in flight.
        /// </summary>
        public async void ConnectPhone(WifiDeviceInfo info)
        {
            if (m_isSendingConnectPhone)
            {
                return;
            }
            m_isSendingConnectPhone = true;
            try
            {
                // Polls continue during this wait; the guard flag keeps them from starting another
                // send.
                await Task.Delay(3000);
                LogHelper.Loginfo.Info("ConnectPhone IP: " + info.ALVRConnetIP);
                if (info.BVersionOK())
                {
                    string connectCommand = "Connect " + info.ALVRConnetIP;
                    LogHelper.Loginfo.Info($"zmq ControlSocket SendCommand ---{connectCommand}");
                    // The data-port check runs once per page, and never while connected over
                    // loopback.
                    if (!m_HasProt2Checked)
                    {
                        if (GlobalParameters.Instance.CurrentConnectIp != "127.0.0.1")
                        {
                            m_HasProt2Checked = true;
                            ALVRListener.NotifyAdroidCheckPcPort(GlobalParameters.Instance.CurrentConnectIp, "udp", ServerConfig.Instance.DriverConfig.ReceiveDataPort, ServerConfig.Instance.DriverConfig.listenPort);
                        }
                    }
                    ScreenProjectionStatistics.Instance.Start();
                    // Statistics start before the reply is known, so they also start for failed
                    // attempts.
                    string result = await m_ControlSocket.SendCommand(connectCommand);

                    LogHelper.Loginfo.Info($"zmq ControlSocket SendCommand ---{connectCommand} result ={result}");
                    if (result != "OK\n")
                    {
                        LogHelper.Loginfo.Info("连接命令返回失败");
                        return;
                    }
                    m_DriverConnect = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logerror.Error("连接命令发送失败", ex);
            }
            finally
            {
                // Cleared on every exit, including the early return and exceptions, so the next
                // poll can try again.
                m_isSendingConnectPhone = false;
            }
        }
        /// <summary>
        /// Turns "Key value" lines into a dictionary. A later duplicate key overwrites an earlier
        /// one, and lines without a space, such as the empty tail after a final "\n", are dropped.
        /// Example: "Connected 1\nName a b\n" gives Connected="1" and Name="a b".
        /// </summary>
        private Dictionary<string, string> ParsePacket(string str)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            string[] strInfos = str.Split("\n".ToCharArray());
            foreach (string item in strInfos)
            {
                string[] kv = item.Split(" ".ToCharArray(), 2);
                if (kv.Length == 2)
                {
                    if (dict.ContainsKey(kv[0]))
                    {
                        dict[kv[0]] = kv[1];
                    }
                    else
                    {
                        dict.Add(kv[0], kv[1]);
                    }
                }
            }
            return dict;
        }
        /// <summary>
        /// The type argument only tags the log (1 user, 2 remote return, 3 vrserver gone). Callers
        /// do not wait, because the method is async void.
        /// </summary>
        public async void DisConnectPhone(int type)
        {
            int count = 3;
            LogHelper.Loginfo.Info($"zmq DisConnectPhone 1/{count}  ControlSocket.SendCommand(Disconnect) type={type}");
            // The reply is ignored; the tally and the flag reset happen either way.
            await m_ControlSocket.SendCommand("Disconnect");
            LogHelper.Loginfo.Info($"DisConnectPhone 2/{count} saveTallyEquipment");
            TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.DisconnectSave();
            m_DriverConnect = false;
            LogHelper.Loginfo.Info($"DisConnectPhone 3/{count}  end");
        }
        /// <summary>
        /// Starts the 120-second search timer and the searching animation. If the storyboard
        /// resource is missing or of another type, the cast yields null and Begin throws.
        /// </summary>
        private void OnFindTabItemLoaded(object sender, RoutedEventArgs e)
        {
            m_FindDevTimeout.Start();
            (FindResource("SearchingDevStory") as Storyboard).Begin();
        }
        /// <summary>
        /// Generation counter for WateConnecting: only the most recent wait may act when its 30 s
        /// expire.
        /// </summary>
        private int m_LastWaitTimes = 0;
        /// <summary>
        /// True during a connect wait; CheckDisConnect returns early while it is set.
        /// </summary>
        private bool m_IsWateConnecting = false;
        /// <summary>
        /// True from a connect click until HandConnectWifiDev11 finishes or the UI shows connected
        /// or disconnected; OnZmqSessionDisConnected ignores drops while it is set.
        /// </summary>
        private bool m_IsConnecting = false;
        /// <summary>
        /// Queued from ShowValrevioConnectUI on entering eConnecting. After 30 s it reverts to
        /// disconnected if the UI is still connecting. Example: waits start at t=0 and t=10; at
        /// t=30 the first sees 2 ≠ 1 and leaves, and at t=40 the second acts.
        /// </summary>
        private async void WateConnecting(object o)
        {
            m_LastWaitTimes++;
            int currentTime = m_LastWaitTimes;
            m_IsWateConnecting = true;
            await Task.Delay(30000);
            // A newer wait has started; it owns the flags, so this one leaves them untouched.
            if (currentTime != m_LastWaitTimes)
            {
                return;
            }
            if (m_CurrentConnectStatus == EButtonShowStatus.eConnecting)
            {
                LogHelper.Loginfo.Info(" ShowValrevioConnectUI(EButtonShowStatus.eDisConnected)");
                ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
                GlobalParameters.Instance.CurrentConnectingIp = null;
            }
            m_IsWateConnecting = false;
            m_IsConnecting = false;
        }

        /// <summary>
        /// Backed by GlobalParameters so other parts of the app see the same state; every read and
        /// write goes through the shared instance.
        /// </summary>
        private EButtonShowStatus m_CurrentConnectStatus
        {
            get
            {
                return GlobalParameters.Instance.CurrentConnectStatus;
            }
            set
            {
                GlobalParameters.Instance.CurrentConnectStatus = value;
            }
        }
        /// <summary>
        /// The only place the button state changes. eDisConnected and eConnected can be entered
        /// from any state, eConnecting only from eDisConnected, and eDisConnecting only from
        /// eConnected; any other request is a no-op. The status is written inside the Invoke, so
        /// callers see it updated once Invoke returns.
        /// </summary>
        private void ShowValrevioConnectUI(EButtonShowStatus type)
        {
            LogHelper.Loginfo.Info($"ShowValrevioConnectUI {type}");
            // This check runs on the caller's thread, before the dispatcher; repeating the current
            // state does nothing at all.
            if (m_CurrentConnectStatus == type)
            {
                return;
            }
            // Invoke blocks the caller until the UI update is done, so pool-thread callers such as
            // the poll wait here.
            Dispatcher.Invoke(new Action(() =>
            {
                string btnContent = "";
                switch (type)
                {
                    case EButtonShowStatus.eDisConnected:
                        // Every connect attempt that gives up shows this state, so it is over.
                        m_IsConnecting = false;
                        ConnectButton.IsEnabled = true;
                        btnContent = FindResource("UserBootNew_18") as string;
                        ConnectButton.Content = btnContent;
                        m_ViewModel.NeedShowYunjiasu = true;
                        m_CurrentConnectStatus = type;
                        DevStatusTips.Content = FindResource("UserBootNew_19").ToString();
                        gridConnectIcon.Visibility = Visibility.Collapsed;
                        break;
                    case EButtonShowStatus.eConnecting:
                        if (m_CurrentConnectStatus == EButtonShowStatus.eDisConnected)
                        {
                            ConnectButton.IsEnabled = false;
                            btnContent = FindResource("StrBtnIsConnectting") as string;
                            m_ViewModel.NeedShowYunjiasu = false;
                            ConnectButton.Content = btnContent;
                            // Arms the 30-second give-up timer for this connect attempt.
                            ThreadPool.QueueUserWorkItem(WateConnecting);
                            m_CurrentConnectStatus = type;
                        }
                        break;
                    case EButtonShowStatus.eConnected:
                        // Reaching connected ends both the connect wait and the connect attempt.
                        m_IsWateConnecting = false;
                        m_IsConnecting = false;
                        ConnectButton.IsEnabled = true;
                        btnContent = FindResource("UserBootNew_21") as string;
                        m_ViewModel.NeedShowYunjiasu = false;
                        ConnectButton.Content = btnContent;
                        m_CurrentConnectStatus = type;
                        // Shows "casted to" plus the device name, or a generic connected text if
                        // nothing is selected.
                        if (m_ViewModel.SelectedDevice != null)
                        {
                            DevStatusTips.Content = string.Format("{0} {1}", FindResource("sonicCastedTo"), m_ViewModel.SelectedDevice.StrShowName);
                        }
                        else
                        {
                            DevStatusTips.Content = FindResource("VrConnected").ToString();
                        }
                        gridConnectIcon.Visibility = Visibility.Visible;
                        break;
                    case EButtonShowStatus.eDisConnecting:
                        // A disconnect request from any state other than connected is ignored.
                        if (m_CurrentConnectStatus == EButtonShowStatus.eConnected)
                        {
                            ConnectButton.IsEnabled = false;
                            btnContent = FindResource("StrBtnIsDisConnectting") as string;
                            m_ViewModel.NeedShowYunjiasu = false;
                            ConnectButton.Content = btnContent;
                            m_CurrentConnectStatus = type;
                        }
                        break;
                    default:
                        break;
                }
            }));
        }

        /// <summary>
        /// Called after StartALVR succeeds. It records the session IP, picks the ALVR ports, then
        /// runs ImpOnSessionConnected on the UI thread. Callers do not wait, because it is async
        /// void.
        /// </summary>
        public async void OnSessionConnected(string strDevIP)
        {
            m_ConnectStatistic.TcpConnected++;
            LogHelper.Loginfo.Info($"连接统计：{m_ConnectStatistic}");
            // Set first, so the one-second poll starts talking to the control socket from the next
            // tick on.
            GlobalParameters.Instance.CurrentConnectIp = strDevIP;
            TheApp.TheValrevioManager.BCheckButerry = true;
            await CheckAlvrPortAsync();
            Dispatcher.Invoke(new Action(() =>
            {
                ImpOnSessionConnected(strDevIP);
            }));
        }
        /// <summary>
        /// Handler for ZMQSession.ASessionConnected. For a loopback device it first sets up adb
        /// port forwarding and restarts both proxies. If that transfer is cancelled it returns with
        /// CurrentConnectIp already set and ImpOnSessionConnected never run.
        /// </summary>
        public async void OnEnterToUnity(string strDevIP)
        {
            GlobalParameters.Instance.CurrentConnectIp = strDevIP;
            TheApp.TheValrevioManager.BCheckButerry = true;
            if (strDevIP == "127.0.0.1")
            {
                //PortTransfer
                MyCancellationToken cancelToken = new MyCancellationToken();
                await AdbHelper.PortTransfer(cancelToken);
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }
                AdbHelper.StopProxyProcess();
                AdbHelper.StartAndroidProxy();
                AdbHelper.StartPcProxy();
            }
            await CheckAlvrPortAsync();
            Dispatcher.Invoke(new Action(() =>
          {
              ImpOnSessionConnected(strDevIP);
          }));
        }


        /// <summary>
        /// Takes the IP as object so it fits a WaitCallback-style signature; the cli result is only
        /// logged.
        /// </summary>
        private void ConnectToServer(object obj)
        {
            string ip = obj.ToString();
            LogHelper.Loginfo.Info($"zmq cli.ConnectToServer {ip}");
            string result = CommonHelper.cli.ConnectToServer(ip);
            LogHelper.Loginfo.Info($"zmq cli.ConnectToServer {ip}  Result:{result}");
        }
        /// <summary>
        /// Asks the device for its sound channel through message 0216 and reads $.body.channel. A
        /// reply such as {"body":{"channel":1}} gives 1; a missing token, bad JSON or any exception
        /// gives 2.
        /// </summary>
        private int GetSoundChannel()
        {
            try
            {
                string reply = CommonHelper.cli.SendDirect("0216", "{}");
                JObject jobj = JObject.Parse(reply);
                JToken jtk = jobj.SelectToken("$.body.channel");
                if (jtk != null)
                {
                    return jtk.Value<int>();
                }
            }
            catch
            {
            }
            return 2;
        }
        /// <summary>
        /// Picks a usable ALVR listen port on a pool thread, avoiding disabled ranges and ports in
        /// use, starting from the current value. On error the previous ports stay.
        /// </summary>
        private async Task CheckAlvrPortAsync()
        {
            await Task.Run(new Action(() =>
            {
                try
                {
                    // 初始化alvr相关端口
                    // 已禁用的端口
                    List<PortRange> disablePorts = CommonHelper.GetDisablePortRanges();
                    // 当前系统可用的端口
                    List<PortUseInfo> sysPorts = CommonHelper.GetPortUseInfos();

                    // 获取可用的端口
                    ServerConfig.Instance.DriverConfig.listenPort = CommonHelper.GetEnabledAlvrPort(ServerConfig.Instance.DriverConfig.listenPort, disablePorts, sysPorts);
                    // The control port is set to the same number as the listen port.
                    ServerConfig.Instance.DriverConfig.controlListenPort = ServerConfig.Instance.DriverConfig.listenPort;
                }
                catch (Exception err)
                {
                    LogHelper.Logerror.Error("检测端口出现错误", err);
                }
            }));
        }
        /// <summary>
        /// UI-thread part of a new session. It switches to UDP data, selects the matching device,
        /// records statistics, connects the cli, configures the sound channel, ports, controller
        /// offsets, encoder and saved settings, and finally starts the chosen game or the default
        /// runtime. With no matching device it stops after the UDP switch and BTcpConnected.
        /// </summary>
        private void ImpOnSessionConnected(string strDevIP)
        {
            DataStatistics.Instance.ValrevioHareware.Start(2);
            LogHelper.Loginfo.Info("EnableUDPDateMode begin " + strDevIP);
            try
            {
                // A failure here is only logged; IsUsbMode then stays as it was.
                ValrevioDevice.EnableUDPDateMode(strDevIP);
                GlobalParameters.Instance.IsUsbMode = false;
            }
            catch (Exception error)
            {
                LogHelper.Loginfo.Warn("切换到udp模式发生异常", error);
            }
            LogHelper.Loginfo.Info("EnableUDPDateMode end " + strDevIP);
            WifiDeviceInfo curItem = null;
            (DataContext as MainViewModel).BTcpConnected = true;
            // Every entry with this IP is visited, so if several match, the last one becomes the
            // selection.
            foreach (WifiDeviceInfo item in GlobalParameters.Instance.ALLWifiDevList)
            {
                if (item.StrValrevioDevIP == strDevIP)
                {
                    m_ViewModel.SelectedDevice = item;
                    LogHelper.Loginfo.Info($"当前选中项为：{m_ViewModel.SelectedDevice}");
                    curItem = item;
                }
            }

            if (curItem == null)
            {
                LogHelper.Loginfo.Info("错误：Tcp连接时，列表中未发现对应设备");
                return;
            }

            // The record is null when the session did not start from a click, for example through
            // OnEnterToUnity, or after a ZMQ disconnect cleared it; a fresh record without channel
            // or equipment is made here.
            if (m_ClickConnect == null)
            {
                m_ClickConnect = new ClickConnect()
                {
                    macip = CommonFun.GetMacAddr(),
                    userid = DataStatistics.Instance.UserId,
                    clicktime = CommonFun.GetNowFullString(),
                    buttontype = (int)ButtonTypes.connect,
                    totalid = DataStatistics.Instance.StatisticsTotalId,
                };
            }

            if (m_ClickConnect != null)
            {
                m_ClickConnect.equipmenttype = curItem.StrShowName;
                if (curItem.PNS != null)
                {
                    // Throws if PNS exists but its channel is null; the equipment-type lines below
                    // check for that, this line does not.
                    m_ClickConnect.channel = EquipmentTypesConverter.GetTypeNumber(curItem.PNS.channel.ToUpper());
                }
                else
                {
                    // OTHER is the channel used when the device has no PNS. When PNS exists, its
                    // channel must be non-null for ToUpper.
                    m_ClickConnect.channel = (int)EquipmentTypes.OTHER;
                }
            }

            DataStatistics.Instance.SaveConnect(m_ClickConnect, 1);

            // A session on a different device than the one last clicked clears the auto-connect
            // ID.
            if (!string.IsNullOrEmpty(m_AutoConnectWifiDevID))
            {
                if (m_AutoConnectWifiDevID != curItem.GetDevID())
                {
                    m_AutoConnectWifiDevID = "";
                    LogHelper.Loginfo.Info("设置AutoConnectWifiDevID=" + m_AutoConnectWifiDevID);
                }
            }
            if (curItem.PNS != null && !string.IsNullOrEmpty(curItem.PNS.channel))
            {
                ScreenProjectionStatistics.Instance.equipmenttype = EquipmentTypesConverter.GetTypeNumber(curItem.PNS.channel.ToUpper());
            }
            else
            {
                ScreenProjectionStatistics.Instance.equipmenttype = (int)EquipmentTypes.OTHER;
            }
            ValrevioDevice.SetHeadOriginPosition(1000, 1000, 1000);
            ValrevioManager.IsFirstData = true;
            // Connects the cli to the device again, as NotifyWifiDevToStart already did on that
            // path.
            ConnectToServer(curItem.StrValrevioDevIP);
            // Falls back to 2 channels when the device does not answer.
            int channel = GetSoundChannel();
            ServerConfig.Instance.SetNumberChannel(channel);
            ZMQSession.Instance.SendPortConfigAsync();
            SteamVRSettingManager.ResetControllerOffset(curItem.WifiDevType);
            LogHelper.Loginfo.Info("Filemappting create begin");
            // Saving settings runs a network test, so it goes to the pool.
            ThreadPool.QueueUserWorkItem(new WaitCallback(SaveConfig), curItem);
            SteamVRSettingManager.CheckEnableValrevioServerDriver();
            // The last argument tells the encoder config whether the session is over loopback.
            CommonHelper.WriteEncoderConfig(Properties.Settings.Default.RenderIndex, Properties.Settings.Default.bitrate, strDevIP == "127.0.0.1");
            // Without a chosen game, the default runtime starts.
            if (m_NeedStartGameItem == null)
            {
                CommonHelper.StartSteamVR();
            }
            else
            {
                string gameUrl = "";
                // Only "url" and "binary" launch types give a target; any other type leaves it
                // empty, and nothing is launched.
                if (m_NeedStartGameItem.launch_type.Trim() == "url")
                {
                    gameUrl = m_NeedStartGameItem.url;
                }
                else if (m_NeedStartGameItem.launch_type.Trim() == "binary")
                {
                    gameUrl = m_NeedStartGameItem.binary_path_windows;
                }
                if (!string.IsNullOrEmpty(gameUrl))
                {
                    // "app" targets get the UI language as their argument: "zh" when the setting
                    // is "zh_CN", otherwise "en".
                    if (m_NeedStartGameItem.arguments == "app")
                    {
                        try
                        {
                            Process.Start(gameUrl, Properties.Settings.Default.Language == "zh_CN" ? "zh" : "en");
                        }
                        catch (Exception err1)
                        {
                            LogHelper.WriteLog("启动SteamVR 失败", err1);
                        }
                    }
                    else
                    {
                        CommonHelper.StartVRGameURL(gameUrl);
                    }
                }
            }
            // Clears the pre-connected device type once a session has been set up.
            GlobalParameters.Instance.PreConnectedDevice = EValrevioDeviceType.eUnknownDevice;
            LogHelper.Loginfo.Info("TCP 已经连接：" + curItem.StrValrevioDevIP);
        }

        /// <summary>
        /// Pool-thread part of session setup. It saves base distance for eSonic and eCMCCCM1,
        /// stores the device type and channel, and for non-loopback devices runs a full network
        /// test whose result feeds statistics and the saved config. PNS must be non-null here,
        /// because its channel is read directly.
        /// </summary>
        private async void SaveConfig(object o)
        {
            WifiDeviceInfo curItem = o as WifiDeviceInfo;
            if (curItem == null)
            {
                return;
            }
            if (curItem.WifiDevType == EWifiRemoteDevType.eSonic || curItem.WifiDevType == EWifiRemoteDevType.eCMCCCM1)
            {
                SteamVRSettingManager.SaveBaseDistanceForM1();
            }
            GlobalParameters.Instance.CurrentWifiDevType = curItem.WifiDevType;
            ServerConfig.Instance.Save(curItem.WifiDevType, curItem.PNS.channel);
            if (curItem.StrValrevioDevIP != "127.0.0.1")
            {
                NetPerformanceItem testItem = await ALVRListener.TestNetworkPerformance(curItem, false, false, -1);
                // Example: a WifiType of "5G" gives 2; any other value gives 1.
                ScreenProjectionStatistics.Instance.wifitype = testItem.WifiType == "5G" ? 2 : 1;
                DataStatistics.Instance.NetworkEnvironment.Start(testItem);
                ServerConfig.Instance.SaveNetPerformance(testItem);
            }
        }

        /// <summary>
        /// Handler for ZMQ session loss. It is ignored while a connect click is in progress.
        /// Otherwise it stops the proxies, clears CurrentConnectIp (which stops the control-socket
        /// poll), clears battery state, and resets the UI to disconnected on the dispatcher.
        /// </summary>
        public void OnZmqSessionDisConnected()
        {
            if (m_IsConnecting)
            {
                LogHelper.Loginfo.Warn("正在连接，不响应  DisConnected 事件");
                return;
            }
            AdbHelper.StopProxyProcess();
            // With no connect IP, UpdateClients returns at once, so no reconnect or disconnect
            // counting follows.
            GlobalParameters.Instance.CurrentConnectIp = null;
            LogHelper.Loginfo.Info("OnZmqSessionDisConnected");
            TheApp.TheValrevioManager.BCheckButerry = false;
            TheApp.TheValrevioManager.HandClearBattery();
            Dispatcher.Invoke(new Action(()=>
            {
                m_NeedConnect = false;
                ImpOnZMQSessionDisConnected();
            }));
        }
        private void ImpOnZMQSessionDisConnected()
        {
            // Dropping the click record makes the next session build a fresh one in
            // ImpOnSessionConnected.
            m_ClickConnect = null;
            (DataContext as MainViewModel).BTcpConnected = false;
            LogHelper.Loginfo.Info("EnableUsbDataMode begin 2");
            ValrevioDevice.EnableUsbDataMode();
            GlobalParameters.Instance.IsUsbMode = true;
            LogHelper.Loginfo.Info("EnableUsbDataMode end 2");
            LogHelper.Loginfo.Info(" ShowValrevioConnectUI(EButtonShowStatus.eDisConnected)");
            ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
            GlobalParameters.Instance.CurrentConnectingIp = null;
        }
        /// <summary>
        /// Handles a remote start-game request on the UI thread without blocking the caller. It
        /// runs the short connect path, which skips NotifyWifiDevToStart, then launches the game.
        /// </summary>
        public void RemoteStartGameByZmq(string strGameUrl)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                LogHelper.Loginfo.Info("收到zmq启动游戏命令");
                // Set so the poll keeps sending Connect until the device reports connected.
                m_NeedConnect = true;
                // -2 is only a log tag for the click number. HandConnectWifiDev is async void, so
                // the game launch below does not wait for it.
                HandConnectWifiDev(-2, true);
                
                try
                {
                    // URLs containing "250820" go to StartSteamVR; anything else goes to
                    // StartVRGameURL.
                    if (!strGameUrl.Contains("250820"))
                    {
                        CommonHelper.StartVRGameURL(strGameUrl);
                    }
                    else
                    {
                        CommonHelper.StartSteamVR();
                    }
                }
                catch (Exception error)
                {
                    LogHelper.WriteLog("StartVRGameURL", error);
                }
                LogHelper.Loginfo.Info("收到zmq启动游戏命令 结束");
            }));
        }
        /// <summary>
        /// Starts the device side of a network connect on a pool thread. For loopback, when not
        /// already connected there, it starts ALVR over the socket and sets up port forwarding and
        /// proxies. It then connects the cli and calls StartALVR. Only a cancelled port transfer
        /// yields a non-empty string.
        /// </summary>
        public async Task<string> NotifyWifiDevToStart(WifiDeviceInfo devItem)
        {
            return await Task.Run(async () =>
            {
                if (devItem.StrValrevioDevIP == "127.0.0.1" && GlobalParameters.Instance.CurrentConnectIp != "127.0.0.1")
                {
                    m_SonicSocket.StartAlvrAsync();
                    //PortTransfer
                    MyCancellationToken cancelToken = new MyCancellationToken();
                    await AdbHelper.PortTransfer(cancelToken);
                    if (cancelToken.IsCancellationRequested)
                    {
                        return "设备断开";
                    }
                    AdbHelper.StopProxyProcess();
                    AdbHelper.StartAndroidProxy();
                    AdbHelper.StartPcProxy();
                }
                // IsSupportZMQ is set to true just before the check, so this branch runs every
                // time.
                GlobalParameters.Instance.IsSupportZMQ = true;
                if (GlobalParameters.Instance.IsSupportZMQ)
                {
                    LogHelper.Loginfo.Info($"zmq cli.ConnectToServer {devItem.StrValrevioDevIP}");
                    string result = CommonHelper.cli.ConnectToServer(devItem.StrValrevioDevIP);
                    LogHelper.Loginfo.Info($"zmq cli.ConnectToServer {devItem.StrValrevioDevIP}  Result:{result}");
                    m_ConnectStatistic.ZmqConectRequest++;
                    LogHelper.Loginfo.Info($"连接统计：{m_ConnectStatistic}");
                    string startResult = CommonHelper.cli.StartALVR();
                    LogHelper.Loginfo.Info($"zmq cli.StartALVR Result:{startResult}");
                    try
                    {
                        ZmqRequestInfo<ZMQStartALVRResult> zmqRequest = JsonConvert.DeserializeObject<ZmqRequestInfo<ZMQStartALVRResult>>(startResult);
                        // Success needs a parsable reply with Body.Result true; then the audio
                        // config is sent and OnSessionConnected starts without being awaited.
                        if (zmqRequest != null && zmqRequest.Body != null && zmqRequest.Body.Result)
                        {
                             string audioConfig = Properties.Settings.Default.SetAudio.ToString();
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            dic["AudioConfig"] = audioConfig;
                            string body = JsonConvert.SerializeObject(dic);
                            CommonHelper.cli.SendDirect("0401", body);
                            m_ConnectStatistic.ZmqConnected++;
                            LogHelper.Loginfo.Info($"连接统计：{m_ConnectStatistic}");
                            LogHelper.Loginfo.Info("startalvr 成功");
                            OnSessionConnected(devItem.StrValrevioDevIP);
                            return string.Empty;
                        }
                    }
                    catch (Exception error1)
                    {
                        LogHelper.Loginfo.Info("cli.StartALVR出错:" + error1.Message);
                        LogHelper.WriteLog("cli.StartALVR出错", error1);
                    }
                }
                // A failed or unparsable StartALVR reply is logged and also ends here with an
                // empty string, the same value as success.
                return string.Empty;
            });
        }

        /// <summary>
        /// Second half of a click connect, started by OnConnectPhoneClicked without awaiting. It
        /// starts the device, records failure reasons, runs environment detection (logged only),
        /// stores the auto-connect ID and sends tallies. The finally always clears m_IsConnecting.
        /// </summary>
        private async void HandConnectWifiDev11(int clickTimes)
        {
            try
            {
                LogHelper.Loginfo.Info($"HandConnectWifiDev11 click times={clickTimes}");

                SteamVRSettingManager.CheckEnableValrevioServerDriver();
                ValrevioDevice.SetConfig_Bool("bLogPackLost", true);

                WifiDeviceInfo DevItem = m_ViewModel.SelectedDevice;
                if (DevItem == null)
                {
                    LogHelper.Loginfo.Info("未选中项目");
                    // The selection was lost between the click and this point; the failure is
                    // recorded with the reason text.
                    DataStatistics.Instance.SaveConnect(m_ClickConnect, 0, "设备下线");
                    return;
                }

                string result = await NotifyWifiDevToStart(DevItem);
                // Only a cancelled port transfer gets here, so the UI reverts and the reason goes
                // to statistics.
                if (!string.IsNullOrEmpty(result))
                {
                    LogHelper.Loginfo.Info("EButtonShowStatus.eDisConnected");
                    ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
                    GlobalParameters.Instance.CurrentConnectingIp = null;
                    DataStatistics.Instance.SaveConnect(m_ClickConnect, 0, result);
                    return;
                }

                // Detection errors are only logged; the connect continues.
                EEnvErrorType EEnvErroeType = m_EnvDetection.Detection();
                if (EEnvErroeType != EEnvErrorType.ENoError)
                {
                    LogHelper.Loginfo.Info(EEnvErroeType.ToString());
                }
                m_AutoConnectWifiDevID = DevItem.GetDevID();
                LogHelper.Loginfo.Info("设置AutoConnectWifiDevID=" + m_AutoConnectWifiDevID);
                TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.ConnectSetValue(DevItem.StrShowName);
                TheApp.TheSaveTallyHttpClient.saveTallyGame.ConnectSetValue(DevItem.StrShowName);
                LogHelper.Loginfo.Info($"HandConnectWifiDev11 结束 click times={clickTimes}");

            }
            finally
            {
                // Clearing this lets OnZmqSessionDisConnected react to session drops again.
                m_IsConnecting = false;
            }
        }

        /// <summary>
        /// Like HandConnectWifiDev11, but it shows eConnecting itself, and a remote game start
        /// skips NotifyWifiDevToStart. Its early returns do not revert the UI; WateConnecting's
        /// 30-second timeout does that.
        /// </summary>
        private async void HandConnectWifiDev(int clickTimes, bool isZmqStartGame = false)
        {
            try
            {
                LogHelper.Loginfo.Info($"HandConnectWifiDev click times={clickTimes}");

                SteamVRSettingManager.CheckEnableValrevioServerDriver();
                ValrevioDevice.SetConfig_Bool("bLogPackLost", true);

                LogHelper.Loginfo.Info("EButtonShowStatus.eConnecting");
                // A no-op unless the state is disconnected; see ShowValrevioConnectUI.
                ShowValrevioConnectUI(EButtonShowStatus.eConnecting);

                WifiDeviceInfo DevItem = m_ViewModel.SelectedDevice;
                if (DevItem == null)
                {
                    LogHelper.Loginfo.Info("未选中项目");
                    return;
                }
                if (!isZmqStartGame)
                {
                    string result = await NotifyWifiDevToStart(DevItem);
                    // A cancelled port transfer ends the attempt silently; the UI stays connecting
                    // until the 30-second wait expires.
                    if (!string.IsNullOrEmpty(result))
                    {
                        return;
                    }
                }
                EEnvErrorType EEnvErroeType = m_EnvDetection.Detection();
                if (EEnvErroeType != EEnvErrorType.ENoError)
                {
                    LogHelper.Loginfo.Info(EEnvErroeType.ToString());
                }
                m_AutoConnectWifiDevID = DevItem.GetDevID();
                LogHelper.Loginfo.Info("设置AutoConnectWifiDevID=" + m_AutoConnectWifiDevID);
                TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.ConnectSetValue(DevItem.StrShowName);
                TheApp.TheSaveTallyHttpClient.saveTallyGame.ConnectSetValue(DevItem.StrShowName);
                LogHelper.Loginfo.Info($"HandConnectWifiDev 结束 click times={clickTimes}");

            }
            finally
            {
                m_IsConnecting = false;
            }
        }


        ClickConnect m_ClickConnect = null;
        private WaringTypes m_HasWaring = WaringTypes.None;

        /// <summary>
        /// Entry point of a network connect. It marks the attempt, shows connecting, records the
        /// target IP, and for non-loopback devices runs speed, latency and bitrate checks that the
        /// user may cancel. It then installs drivers, refuses to continue if an incompatible
        /// process runs, restarts the device service if needed, sets m_NeedConnect and hands off to
        /// HandConnectWifiDev11.
        /// </summary>
        public async void OnConnectPhoneClicked(ApplicationsItem gameUrl = null)
        {
            m_NeedStartGameItem = gameUrl;
            // Set before any await, so a ZMQ drop during the checks is ignored. Every cancel path
            // below shows eDisConnected, which clears it again.
            m_IsConnecting = true;

            //连接日志
            int clickTimes = m_ClickTimes++;
            LogHelper.Loginfo.Info($"connect click times -------------{clickTimes}");
            LogHelper.Loginfo.Info("EButtonShowStatus.eConnecting");
            ShowValrevioConnectUI(EButtonShowStatus.eConnecting);

            // Read after the UI switches to connecting; a null selection reverts it immediately.
            WifiDeviceInfo DevItem = m_ViewModel.SelectedDevice;
            if (DevItem == null)
            {
                LogHelper.Loginfo.Info("未选中项目");
                LogHelper.Loginfo.Info("EButtonShowStatus.eDisConnected");
                ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
                GlobalParameters.Instance.CurrentConnectingIp = null;
                DataStatistics.Instance.SaveConnect(m_ClickConnect, 0, "设备下线");
                return;
            }

            // Updates the click record only if OnConnectUnityClicked created one; CheckIfReConnect
            // calls arrive with whatever record is left.
            if (m_ClickConnect != null)
            {
                m_ClickConnect.equipmenttype = DevItem.StrShowName;
                if (DevItem.PNS != null)
                {
                    m_ClickConnect.channel = EquipmentTypesConverter.GetTypeNumber(DevItem.PNS.channel.ToUpper());
                }
                else
                {
                    m_ClickConnect.channel = (int)EquipmentTypes.OTHER;
                }
            }
            // From here until it is cleared, CheckTimeOutTimer will not prune this device, and
            // UpdateDevice adds no new devices.
            GlobalParameters.Instance.CurrentConnectingIp = DevItem.StrValrevioDevIP;

            // Loopback devices skip every network check.
            if (DevItem.StrValrevioDevIP != "127.0.0.1")
            {
                float downloadSpeed = 0;
                // The speed probe is skipped when IsTestNetBandwidth is set, leaving 0, which
                // never triggers the dialog below.
                if (!GlobalParameters.Instance.IsTestNetBandwidth)
                {
                    LogHelper.Loginfo.Info("连接前判断 1  开始获取网速");
                    downloadSpeed = await ALVRListener.GetNetSpeed(DevItem.StrValrevioDevIP);
                    LogHelper.Loginfo.Info($"连接前判断 2 获取到当前网速{downloadSpeed}");
                }
               
                LogHelper.Loginfo.Info($"连接前判断  3 获取到当前网速{downloadSpeed}");
                // A download speed of 512000 or more raises a warning; cancelling ends the attempt
                // and is recorded.
                if (downloadSpeed >= 512000)
                {
                    ConfirmWindow confirmWindow1 = new ConfirmWindow(FindResource("waringInfoDownload").ToString());
                    var dialogResult1 = confirmWindow1.ShowDialog();
                    if (dialogResult1 == false)
                    {
                        LogHelper.Loginfo.Info("EButtonShowStatus.eDisConnected");
                        ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
                        GlobalParameters.Instance.CurrentConnectingIp = null;
                        DataStatistics.Instance.SaveConnect(m_ClickConnect, 0, "网速差，用户取消");
                        return;
                    }
                }
                var performance = await ALVRListener.GetNetworkPersormance(DevItem);
                LogHelper.Loginfo.Info($"连接前判断 2网络带宽：{performance.NetBandWidth},网络延迟：{performance.NetDelay}");
                // A bandwidth of 0 is read as unknown, so only values from 1 to 999 trigger the
                // warning, as does any delay above 15. Example: bandwidth 800 warns; bandwidth 0
                // with delay 10 does not; delay 20 warns.
                if ((performance.NetBandWidth > 0 && performance.NetBandWidth < 1000) || performance.NetDelay > 15)
                {
                    ConfirmWindow confirmWindow = new ConfirmWindow();
                    var dialogResult = confirmWindow.ShowDialog();
                    if (dialogResult == false)
                    {
                        LogHelper.Loginfo.Info("EButtonShowStatus.eDisConnected");
                        ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
                        GlobalParameters.Instance.CurrentConnectingIp = null;
                        DataStatistics.Instance.SaveConnect(m_ClickConnect, 0, "网速差，用户取消");
                        return;
                    }
                }

                //自定义码率影响造成blur的时候需要判断如果网络带宽无法支持自定义码率则提示用户
                if (!CheckBitrateNetwork(performance.NetBandWidth))
                {
                    LogHelper.Loginfo.Info("EButtonShowStatus.eDisConnected");
                    ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
                    GlobalParameters.Instance.CurrentConnectingIp = null;
                    DataStatistics.Instance.SaveConnect(m_ClickConnect, 0, "网速差,不满足自定义码率");
                    return;
                }

            }

            SteamVRSettingManager.CheckMutiHandDriver();
            SteamVRSettingManager.CheckEnableValrevioHand();
            // A failed install is logged and the connect goes on.
            EDriverError result = TheApp.TheDriverManager.InstallDriver(EDevType.eWifiDevice);
            if (result != EDriverError.eSuccess)
            {
                LogHelper.Loginfo.Info("OnConnectUnityClicked InstallDriver Error:" + result);
            }

            //检测
            string incompatibleProcess = CommonHelper.UnCompatibleProcess();
            // A non-empty name means an incompatible program is running: the user is told, and the
            // attempt ends and is recorded.
            if (!string.IsNullOrEmpty(incompatibleProcess))
            {
                string str = FindResource("StrNotifyUncompatibleSoft") as string;
                UserKonwnTemplate konwn = new UserKonwnTemplate();
                konwn.SetContent(incompatibleProcess + " " + str);
                konwn.ShowDialog();
                LogHelper.Loginfo.Info("EButtonShowStatus.eDisConnected");
                ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
                GlobalParameters.Instance.CurrentConnectingIp = null;
                DataStatistics.Instance.SaveConnect(m_ClickConnect, 0, "发现有不兼容的软件");
                return;
            }
            // When an existing device server was killed, it waits 500 ms before starting a new
            // one.
            if (CommonHelper.KillValrevioServer())
            {
                Thread.Sleep(500);
                TheApp.TheValrevioManager.StartValrevioDevice();
            }
            // From here the poll keeps sending Connect until the device reports connected.
            m_NeedConnect = true;
            // Not awaited; the click handler returns while the device start runs.
            HandConnectWifiDev11(clickTimes);
            LogHelper.Loginfo.Info($"connect click times 结束 -------------{clickTimes}");
        }
        /// <summary>
        /// Returns false only when the user cancels a warning. That warning appears for custom
        /// render quality with a known positive bandwidth below what the bitrate needs. Other
        /// render settings and an unknown bandwidth of 0 pass.
        /// </summary>
        private bool CheckBitrateNetwork(int bandwidth)
        {
            if (Properties.Settings.Default.RenderIndex == (int)ERenderQuality.eCustome)
            {
                if (bandwidth > 0)
                {
                    //根据设置的码率判断网速是否可以进行自定义渲染 对应码率
                    double bitrate = Properties.Settings.Default.bitrate * 1000000;
                    // The bitrate setting is scaled by 1,000,000, divided by 8 and by 1024, then
                    // given a 30% margin plus 2. Example: 30 gives 30,000,000 / 8 / 1024 ≈ 3662.1,
                    // times 1.3 ≈ 4760.7, plus 2 ≈ 4762.7.
                    double needBandwidth = (bitrate / 8 / 1024) * 1.3 + 2;
                    LogHelper.Loginfo.Info($"Settings.Default.bitrate：{bitrate} \t needBandwidth:{needBandwidth} \t 测试出来的带宽{bandwidth}");
                    // Continuing the example, a measured bandwidth of 4000 is below 4762.7, so the
                    // warning is shown.
                    if (needBandwidth > bandwidth)
                    {
                        ConfirmWindow confirmWindow1 = new ConfirmWindow(FindResource("waringBitratNetwork").ToString());
                        var dialogResult1 = confirmWindow1.ShowDialog();
                        if (dialogResult1 == false)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Keeps the runtime to one device channel at a time. A stored 0 means none yet, so the
        /// channel is recorded and accepted. If vrserver runs with a different channel, the user
        /// must confirm a restart; confirming kills the runtime, cancelling returns false.
        /// Otherwise the new channel is stored.
        /// </summary>
        private bool CheckSteamVr(int channel)
        {
            if (ServerConfig.Instance.LastConnectedDeviceChannel == 0)
            {
                ServerConfig.Instance.LastConnectedDeviceChannel = channel;
                return true;
            }
            if (CommonFun.BVrServerRunning() && ServerConfig.Instance.LastConnectedDeviceChannel != channel)
            {
                ConfirmWindow confirmWindow = new ConfirmWindow(this.FindResource("waringResratrSteamVR").ToString(), this.FindResource("btnRestartSteamVR").ToString());
                var dialogResult = confirmWindow.ShowDialog();
                if (dialogResult == false)
                {
                    return false;
                }
                else
                {
                    CommonFun.KillSteamVR();
                }
            }
            // Reached when the runtime is not running, the channel is unchanged, or the user
            // confirmed a restart.
            ServerConfig.Instance.LastConnectedDeviceChannel = channel;
            return true;
        }
        /// <summary>
        /// Connect button toggle. From disconnected it connects; from connected it disconnects. The
        /// connecting and disconnecting states do nothing. The wired and network paths split on the
        /// same test in both directions.
        /// </summary>
        private async void OnConnectUnityClicked(object sender, RoutedEventArgs e)
        {
            WifiDeviceInfo DevItem = m_ViewModel.SelectedDevice;
            if (DevItem == null)
            {
                return;
            }
            //未连接
            if (m_CurrentConnectStatus == EButtonShowStatus.eDisConnected)
            {
                // A connect first requires GPU encoder support; without it, a message is shown and
                // nothing starts.
                LogHelper.Loginfo.Info(" 1202 1单击连接");
                //首先判断当前机器是否可以支持gpu编码进入连接状态
                ServerConfig.Instance.DriverConfig.supportGpuEncoder = CommonHelper.SupportGpuEncoder();
                LogHelper.Loginfo.Info($"SupportGpuEncoder ：{ServerConfig.Instance.DriverConfig.supportGpuEncoder}");
                //不支持不进入连接状态
                if (!ServerConfig.Instance.DriverConfig.supportGpuEncoder)
                {
                    CustomMessageBox.Show(this.FindResource("waringEncoder").ToString());
                    return;
                }
                // Wired devices other than eSonic and eCMCCCM1 use the runtime-launch path; those
                // two and network devices use the ZMQ path.
                if (DevItem.IsUsbDefice && DevItem.DevType != EDevType.eSonic && DevItem.DevType != EDevType.eCMCCCM1)
                {
                    //同一个steamVr仅仅支持连接总共三台设备 头、左、右
                    int channel = (int)CommonHelper.GetEquipmentTypes(m_USBManager.m_EUType);
                    // The channel comes from the USB manager's current type, not from the selected
                    // entry.
                    if (!CheckSteamVr(channel))
                    {
                        return;
                    }
                    if (!CheckDevices())
                    {
                        return;
                    }
                    // The button is disabled for the whole wired connect, because ConnectUseDevice
                    // does not go through the connecting state.
                    ConnectButton.IsEnabled = false;
                    await ConnectUseDevice();
                    ConnectButton.IsEnabled = true;
                }
                else
                {
                    // Network devices without a PNS channel skip the runtime channel check.
                    if (DevItem.PNS != null && !string.IsNullOrEmpty(DevItem.PNS.channel))
                    {
                        int channel = EquipmentTypesConverter.GetTypeNumber(DevItem.PNS.channel.ToUpper());
                        if (!CheckSteamVr(channel))
                        {
                            return;
                        }
                    }
                    // A fresh statistics record for each network click; OnConnectPhoneClicked
                    // fills in its channel and equipment.
                    m_ClickConnect = new ClickConnect()
                    {
                        macip = CommonFun.GetMacAddr(),
                        userid = DataStatistics.Instance.UserId,
                        clicktime = CommonFun.GetNowFullString(),
                        buttontype = (int)ButtonTypes.connect,
                        totalid = DataStatistics.Instance.StatisticsTotalId,
                    };
                    // Not awaited; the click handler returns while the checks and dialogs run.
                    OnConnectPhoneClicked();
                }
            }
            //已连接
            else if (m_CurrentConnectStatus == EButtonShowStatus.eConnected)
            {
                // Cleared first, so the poll does not reconnect while the disconnect runs.
                m_NeedConnect = false;
                LogHelper.Loginfo.Info("1202 2单击断开");
                if (DevItem.IsUsbDefice && DevItem.DevType != EDevType.eSonic && DevItem.DevType != EDevType.eCMCCCM1)
                {
                    await ConDisConnectSteamVR();
                }
                else
                {
                    ActionDisConnect();
                }
            }
        }
        /// <summary>
        /// Warns once per missing-device kind before a wired connect. Nothing is checked unless the
        /// head is connected. A missing base takes priority, then both hands, then one hand. A kind
        /// the user already accepted is not asked again. Example: base present, left missing, right
        /// present gives Lost1Hand.
        /// </summary>
        private bool CheckDevices()
        {
            if (!GlobalParameters.Instance.IsHeadConnected)
            {
                return true;
            }
            if (!GlobalParameters.Instance.IsBaseConnected || !GlobalParameters.Instance.IsLeftHandConnected || !GlobalParameters.Instance.IsRightHandConnected)
            {
                WaringTypes currentWarging = WaringTypes.LostBase;
                if (!GlobalParameters.Instance.IsBaseConnected)
                {
                    currentWarging = WaringTypes.LostBase;
                }
                else if (!GlobalParameters.Instance.IsLeftHandConnected && !GlobalParameters.Instance.IsRightHandConnected)
                {
                    currentWarging = WaringTypes.Lost2Hands;
                }
                else
                {
                    currentWarging = WaringTypes.Lost1Hand;
                }
                // The warning kind is already recorded as accepted, so it passes without a dialog.
                if ((m_HasWaring & currentWarging) == currentWarging)
                {
                    return true;
                }
                DeviceStatusWaringing window = new DeviceStatusWaringing(currentWarging)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                var dialogResult = window.ShowDialog();
                if (dialogResult == false)
                {
                    return false;
                }
                // Remembers the accepted warning bitwise, so later connects skip it; Lost1Hand
                // covers either hand.
                m_HasWaring |= currentWarging;
            }
            return true;
        }
        /// <summary>
        /// Handles a remote return to the start screen. It stops the poll's reconnects, clears the
        /// auto-connect ID on the UI thread, then sends Disconnect.
        /// </summary>
        public void OnRemoteReturnToUnity()
        {
            m_NeedConnect = false;
            Dispatcher.Invoke(new Action(() =>
            {
                LogHelper.Loginfo.Info("OnRemoteReturnToUnity AutoConnectWifiDevID To null");
                m_AutoConnectWifiDevID = "";
                LogHelper.Loginfo.Info("设置AutoConnectWifiDevID=" + m_AutoConnectWifiDevID);
            }));
            // Tagged 2 in the log. It runs after Invoke returns, on the calling thread.
            DisConnectPhone(2);
        }
        /// <summary>
        /// Network disconnect. It shows disconnecting and blocks clicks while StopALVRAsync runs; a
        /// failed stop restores the connected UI. On success it saves debug data, resets logging
        /// and data mode, clears the auto-connect ID and sends Disconnect. This method never shows
        /// eDisConnected itself; the poll or the ZMQ drop does.
        /// </summary>
        private async void ActionDisConnect()
        {
            WifiDeviceInfo DevItem = m_ViewModel.SelectedDevice;
            if (DevItem == null)
            {
                return;
            }
            LogHelper.Loginfo.Info("EButtonShowStatus.eConnecting");
            // Allowed only from connected; a call from any other state leaves the UI unchanged.
            ShowValrevioConnectUI(EButtonShowStatus.eDisConnecting);
            // Hit testing is turned off instead of IsEnabled, so the disconnecting look set just
            // above stays.
            ConnectButton.IsHitTestVisible = false;
            int count = 7;
            LogHelper.Loginfo.Info($"断开连接 1/{count}");


            // 先出发gui发送断开连接指令
            bool bDiscon = await ZMQSession.Instance.StopALVRAsync();
            // The stop failed, so the connection is treated as still up and nothing further is
            // torn down.
            if(!bDiscon)
            {
                LogHelper.Loginfo.Info($"断开连接 7/{count} 向一体机发送断开命令失败,不再执行断开命令");
                ConnectButton.IsHitTestVisible = true;
                LogHelper.Loginfo.Info("EButtonShowStatus.eConnected");
                ShowValrevioConnectUI(EButtonShowStatus.eConnected);
                GlobalParameters.Instance.CurrentConnectingIp = null;
                return;
            }
            // 然后再将按钮置为连接可用
            ConnectButton.IsHitTestVisible = true;
            // Same debug-data dump as ConDisConnectSteamVR, written to the same file path.
            ResultHandData rhd = ValrevioDevice.GetRunDbgData();
            string sDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); ;
            string strPath = sDataPath + "/" + CommonHelper.ExeName + "/ResultHandData.json";
            if (!File.Exists(strPath))
            {
                FileStream file = new FileStream(strPath, FileMode.Create, FileAccess.ReadWrite);
                file.Close();
            }
            File.WriteAllText(strPath, JsonConvert.SerializeObject(rhd));
            LogHelper.Loginfo.Info($"断开连接 2/{count}");
            ValrevioDevice.SetConfig_Bool("bLogPackLost", false);
            LogHelper.Loginfo.Info($"断开连接 3/{count}");
            // Devices without VALREVIO support go back to USB data mode, as in CheckDisConnect.
            if (!DevItem.bVALREVIOSuport())
            {
                LogHelper.Loginfo.Info($"断开连接 4/{count}");
                LogHelper.Loginfo.Info("EnableUsbDataMode begin 4");
                ValrevioDevice.EnableUsbDataMode();
                GlobalParameters.Instance.IsUsbMode = true;
                LogHelper.Loginfo.Info("EnableUsbDataMode end 4");
                LogHelper.Loginfo.Info($"断开连接 5/{count}");
            }
            LogHelper.Loginfo.Info("ActionDisConnect AutoConnectWifiDevID To null");
            m_AutoConnectWifiDevID = "";
            LogHelper.Loginfo.Info("设置AutoConnectWifiDevID=" + m_AutoConnectWifiDevID);

            LogHelper.Loginfo.Info($"断开连接 6/{count}");
            // Tagged 1 in the log; not awaited.
            DisConnectPhone(1);
            LogHelper.Loginfo.Info($"断开连接 7/{count}");
        }

        /// <summary>
        /// Records opening and closing the user manual around a modal window. The main window is
        /// hidden first, and this handler does not show it again.
        /// </summary>
        private void userbootbtn_Click(object sender, RoutedEventArgs e)
        {
            var clickEvent = DataRecords.SaveInfo.ClickWithClose.CreateStartInstance(ButtonTypes.user_manual);
            DataStatistics.Instance.SaveBase(clickEvent);
            TheApp.TheMainWindow.Hide();
            UserBootForSonic window = new UserBootForSonic();
            window.ShowDialog();

            clickEvent = DataRecords.SaveInfo.ClickWithClose.CreateCloseInstance(ButtonTypes.user_manual);
            DataStatistics.Instance.SaveBase(clickEvent);
        }

        /// <summary>
        /// Runs a bandwidth test on the selected device for the given time; nothing happens with no
        /// selection.
        /// </summary>
        public void ForceDetectSpeed(int detectNetBandWidthTime)
        {
            WifiDeviceInfo devItem = m_ViewModel.SelectedDevice;
            if (devItem == null)
            {
                return;
            }
            ALVRListener.TestNetworkPerformanceTest(devItem,detectNetBandWidthTime);
        }
        /// <summary>
        /// A left click while holding Left Ctrl and Left Alt toggles the connect tip.
        /// </summary>
        private void OnLeftMouseBtnUp(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                m_ViewModel.IsShowConnectTip = !m_ViewModel.IsShowConnectTip;
            }
        }

        /// <summary>
        /// Records the click for statistics before running the change-channel flow.
        /// </summary>
        private void YunJiaSu_Click(object sender, RoutedEventArgs e)
        {
            var clickEvent = DataRecords.SaveInfo.ClickBase.CreateInstance(ButtonTypes.YunJiasu);
            DataStatistics.Instance.SaveBase(clickEvent);
            YunJiaSu_Run();
        }

        /// <summary>
        /// Sends the Connect command for the selected device on demand, building the target the
        /// same way as the poll's reconnect branch.
        /// </summary>
        public void ConnectPhoneForDebug()
        {
            WifiDeviceInfo devItem = m_ViewModel.SelectedDevice;
            if (devItem != null)
            {
                devItem.ALVRConnetIP = $"{devItem.StrValrevioDevIP}:{devItem.GetRemoteAlvrPort}";
                ToolWndViewModel.CreateInstance().DeviceIp = devItem.StrValrevioDevIP;
                ToolWndViewModel.CreateInstance().DeviceName = devItem.GetDevItemName();
                ConnectPhone(devItem);
            }
        }
        /// <summary>
        /// Runs on the pool. It reads the selection and updates windows through the dispatcher,
        /// then asks the cli to change channel for that IP. A non-blank reply shows the failure
        /// window. While the call runs, ChangeChannelIp protects the device from pruning in
        /// CheckTimeOutTimer; only an exception clears it here.
        /// </summary>
        private void YunJiaSu_Run()
        {
            Task.Run(() =>
            {
                string ip = "";
                // The selection is read on the UI thread; ip stays empty when nothing is selected,
                // which skips the rest.
                Dispatcher.Invoke(() =>
                {
                    View.YunJiaSu.JiaSuFail.CreateInstance().Hide();
                    var devItem = m_ViewModel.SelectedDevice;
                    if (devItem != null)
                    {
                        ip = devItem.StrValrevioDevIP;
                        View.YunJiaSu.JiaSuZhong.CreateInstance().Show();
                    }
                    else
                    {
                        View.YunJiaSu.JiaSuZhong.CreateInstance().Hide();
                    }
                });
                if (ip != "")
                {
                    try
                    {
                        GlobalParameters.Instance.ChangeChannelIp = ip;
                        var result = CommonHelper.cli.ChangeChannel(ip);
                        // Only a blank reply counts as success; success leaves the progress window
                        // as it is.
                        if (result.Trim() != "")
                        {
                            Dispatcher.Invoke(() =>
                            {
                                View.YunJiaSu.JiaSuZhong.CreateInstance().Hide();
                                View.YunJiaSu.JiaSuFail.CreateInstance().Show();
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception clears the change-channel IP, so the device can be pruned
                        // again.
                        GlobalParameters.Instance.ChangeChannelIp = null;
                        LogHelper.Logerror.Error("一键云加速失败", e);
                    }
                }
            });
        }
        #region IDisposable 成员
        /// <summary>
        /// Releases only the ALVR listener. The field is set to null, so a second call does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_AlvrListener != null)
            {
                m_AlvrListener.Dispose();
            }
            m_AlvrListener = null;
        }
        #endregion
    }
}
