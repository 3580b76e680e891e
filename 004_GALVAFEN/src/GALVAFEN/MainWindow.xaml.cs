/*
 * Hosts the main window and its tray icon, and runs the ordered shutdown. The tray menu, the close
 * button and RestartApp all lead to CloseTheApp, which calls CloseAppAll to release devices,
 * statistics and settings before the WPF application shuts down. Once loaded, the window hooks its
 * Win32 message loop, so two message numbers can bring it forward or send a network request, and
 * it scans the SteamVR drivers folder on a pool thread. A three-step hint tour keeps its state in
 * the list and index fields, which show and the back and next handlers move together. A hidden
 * Ctrl+Alt click on the settings button packs log files into a zip on the desktop by writing
 * commands to a redirected cmd.exe, and m_StartProcessEvent makes the UI thread wait until that
 * process has started.
 */
using GALVAFEN.Common;
using GALVAFEN.Controls;
using GALVAFEN.CoreFiles;
using GALVAFEN.Dialogs;
using GALVAFEN.Pages;
using GALVAFEN.Utils;
using GALVAFEN.View;
using DravoRix;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using static GALVAFEN.CoreFiles.TheApp;

namespace GALVAFEN {

    public partial class MainWindow : Window {
        /// <summary>
        /// Tray icon created in InitialTray; CloseAppAll disposes it near the end of shutdown,
        /// which removes it from the tray.
        /// </summary>
        private System.Windows.Forms.NotifyIcon mNotifyIcon;
        private bool bWaiting = false;
        private DataOperationWnd DataOperationWnd;
        /// <summary>
        /// The redirected cmd.exe started by ConsoleExeThreadStart; PackageLogs writes its commands
        /// to this process's standard input.
        /// </summary>
        private Process m_UpdateProcess;
        private SaveTallyGalvaFen saveTallyGalvaFen = new SaveTallyGalvaFen();
        /// <summary>
        /// Steps of the hint tour, rebuilt by ShowGuid each time the tour starts.
        /// </summary>
        private List<Utils.GuidVo> list;
        /// <summary>
        /// Index of the next tour step. After show displays step k (1-based), index equals k, so
        /// index == list.Count means the last step is on screen.
        /// </summary>
        private int index;
        public MainWindow() {
            LogHelper.Loginfo.Info("MainWindow开始");
            InitializeComponent();
            InitialTray();
            DebugGrid.Visibility = Visibility.Collapsed;
            LogHelper.Loginfo.Info("MainWindow结束");
            // Clamps the window to the work area while keeping the 968:596 width-to-height ratio.
            // Example: a 1400-wide window on a 1280x680 work area becomes 1280 x 788.1, which is
            // still too tall, so it becomes 1104.4 x 680.
            double width = SystemParameters.WorkArea.Width;
            double height = SystemParameters.WorkArea.Height;
            if (this.Width > width) {
                this.Width = width;
                this.Height = width * 596 / 968;
            }
            if (this.Height > height) {
                this.Height = height;
                this.Width = height * 968 / 596;
            }
        }

        /// <summary>
        /// Starts unset. PackageLogs resets it and then blocks on Wait; ConsoleExeThreadStart sets
        /// it after cmd.exe starts, or in its catch, so the wait also ends when starting fails.
        /// </summary>
        private readonly System.Threading.ManualResetEventSlim m_StartProcessEvent = new System.Threading.ManualResetEventSlim(false);
        public void RestartApp() {
            // The restart action is handed to CloseTheApp, which runs it after CloseAppAll has
            // released everything but before the statistics call and Shutdown.
            CloseTheApp(() => System.Windows.Forms.Application.Restart());
        }

        private void InitialTray() {
            mNotifyIcon = new System.Windows.Forms.NotifyIcon();
            mNotifyIcon.Visible = true;
            mNotifyIcon.Text = "NOLO HOME";
            // The icon is read from the Assets folder next to the executable. System.Drawing.Icon
            // throws if the file is missing, and since this runs inside the constructor, the
            // window is never created.
            mNotifyIcon.Icon = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "//Assets/NoloLogo48.ico");
            mNotifyIcon.MouseDoubleClick += NotifyIcon_MouseDBClick;
            // Both single and double clicks go to the same handler, which only reacts to the left
            // button, so one left click is enough to show the window.
            mNotifyIcon.MouseClick += NotifyIcon_MouseDBClick;
            System.Windows.Forms.MenuItem[] items = new System.Windows.Forms.MenuItem[1];
            // The menu has a single item, and its text comes from the TrayMenuExit resource;
            // clicking it runs the full CloseTheApp shutdown.
            System.Windows.Forms.MenuItem item = new System.Windows.Forms.MenuItem(this.FindResource("TrayMenuExit") as string);
            item.Click += Exit_Click;
            items[0] = item;
            mNotifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(items);
        }

        public void CloseTheApp(System.Action restart = null) {
            int max = 10;
            LogHelper.Loginfo.Info(string.Format("关闭程序 1/{0} ", max));
            theMainPage.Dispose();

            //取消置顶
            OBTAVEX.ValrevioDevice.StopFixTopWndAlpha();

            LogHelper.Loginfo.Info(string.Format("关闭程序 2/{0} ", max));
            bool isExits = false;
            // Process names are compared in upper case, so a VALREVIO_UPDATE process is found
            // whatever casing its name has.
            foreach (Process p in Process.GetProcesses()) {
                if (p.ProcessName.ToUpper() == "VALREVIO_UPDATE") {
                    isExits = true;
                    break;
                }
            }
            LogHelper.Loginfo.Info(string.Format("关闭程序 3 /{0}", max));
            Hide();
            LogHelper.Loginfo.Info(string.Format("关闭程序 4/{0} ", max));
            if (isExits) {
                ConfirmWindow win = new ConfirmWindow(this.FindResource("NoloUpdateTip").ToString(), this.FindResource("NoloUpdateOk").ToString());
                // The updater is killed only when the user confirms. The process list is scanned
                // again here, so an updater that exited in the meantime is simply not found; a
                // Kill that fails is logged and shutdown carries on.
                if (win.ShowDialog().Value) {
                    try {
                        foreach (Process p in Process.GetProcesses()) {
                            if (p.ProcessName.ToUpper() == "VALREVIO_UPDATE") {
                                p.Kill();
                                break;
                            }
                        }
                    } catch (Exception e) {
                        LogHelper.Logerror.Error("杀死固件升级器失败", e);
                    }
                }
            }

            LogHelper.Loginfo.Info(string.Format("关闭程序 5 /{0}", max));
            CloseAppAll();

            LogHelper.Loginfo.Info(string.Format("关闭程序 6/{0} ", max));
            CommonHelper.StopvideoDirect();

            // A null restart means a plain exit; RestartApp passes the WinForms
            // Application.Restart.
            if (restart != null) {
                restart();
            }

            //关闭大小窗时统计
            DataRecords.DataStatistics.Instance.UserSettingStatistic();

            // Application.Current.Shutdown comes last, after all cleanup, the optional restart and
            // the statistics save.
            AdbHelper.CloseAdbWhenExit();
            LogHelper.Loginfo.Info(string.Format("关闭程序 7 /{0}", max));
            Application.Current.Shutdown();
            LogHelper.Loginfo.Info(string.Format("关闭程序 8/{0} ", max));
        }

        public void CloseAppAll() {
            int max = 16;
            LogHelper.Loginfo.Info(string.Format("关闭程序 5.1 / 5.{0} ", max));
            // Every open window is hidden first, so nothing stays visible while the slower cleanup
            // below runs.
            foreach (Window window in Application.Current.Windows) {
                window.Hide();
            }
            CliWrapper.Disconnect();
            LogHelper.Loginfo.Info(string.Format("关闭程序 5.2 / 5.{0} ", max));
            try {
                LogHelper.Loginfo.Info(string.Format("关闭程序 5.3 / 5.{0} ", max));
                LogHelper.Loginfo.Info("关闭:释放CommonHelper.cli");
                // The audio switch and the cli stop/dispose have their own try, so a failure here
                // is logged and does not skip the steps after it.
                try {
                    if (Properties.Settings.Default.SetAudio) {
                        SettingContentControl.CreateInstance().SoundSwitch(false);
                    }
                    LogHelper.Loginfo.Info(string.Format("关闭程序 5.4 / 5.{0} ", max));
                    if (CommonHelper.cli != null) {
                        CommonHelper.cli.Stop();
                        CommonHelper.cli.Dispose();
                    }
                } catch (Exception ex) {
                    LogHelper.Loginfo.Info(string.Format("关闭程序 5.5 / 5.{0} ", max));
                    LogHelper.WriteLog("OnClose Exception: ", ex);
                }
                LogHelper.Loginfo.Info(string.Format("关闭程序 5.6 / 5.{0} ", max));
                LogHelper.Loginfo.Info("关闭:发送游戏统计");
                // For each tallied game that has a start time, a missing stop time is stamped with
                // the current local time, its watch is stopped, and the whole saveTallyGame object
                // is serialized to the tally file again. The file is rewritten once per started
                // game, and the last write holds every update.
                if (TheSaveTallyHttpClient.TheSaveTallyGameList != null) {
                    TheSaveTallyHttpClient.TheSaveTallyGameList.ForEach(r => {
                        if (r.GameStart != null) {
                            if (r.GameStop == null)
                                r.GameStop = DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
                            TheSaveTallyHttpClient.saveTallyGame.stopWatch(r);
                            TheSaveTallyHttpClient.SaveTongjiInfoToFile("tally/saveTallyGame", Newtonsoft.Json.JsonConvert.SerializeObject(TheSaveTallyHttpClient.saveTallyGame));
                        }
                    });
                }
                LogHelper.Loginfo.Info(string.Format("关闭程序 5.7 / 5.{0} ", max));
                LogHelper.Loginfo.Info("关闭:停止统计游戏时间监听进程");
                // Both process watchers are stopped in one try, so if the start watcher throws,
                // the stop watcher is not stopped.
                try {
                    TheSaveTallyHttpClient.m_ProcessStartWatcher.Stop();
                    TheSaveTallyHttpClient.m_ProcessStopWatcher.Stop();
                    LogHelper.Loginfo.Info(string.Format("关闭程序 5.8 / 5.{0} ", max));
                } catch (Exception ex) {
                    LogHelper.WriteLog("TheSaveTallyHttpClient Stop Exception: ", ex);
                    LogHelper.Loginfo.Info(string.Format("关闭程序 5.9 / 5.{0} ", max));
                }
                LogHelper.Loginfo.Info(string.Format("关闭程序 5.10 / 5.{0} ", max));
                LogHelper.Loginfo.Info("关闭:RecoverOtherDriver");
                //关闭时检查第三方驱动状态（如果是禁用，则还原为启用状态）
                TheApp.TheDriverManager.RecoverOtherDriver();
                // Cleared before Settings.Save below, so the first-close prompt stays off after
                // the next launch.
                Properties.Settings.Default.FirstClose = false;
                LogHelper.Loginfo.Info(string.Format("关闭程序 5.11 / 5.{0} ", max));
                TheApp.TheValrevioManager.StopNoloDevice(); // 理论上我们应该需要停止外设（设备）
                LogHelper.Loginfo.Info(string.Format("关闭程序 5.12 / 5.{0} ", max));
                saveTallyGalvaFen.Setpackage();
                TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.CloseSave();
                LogHelper.Loginfo.Info(string.Format("关闭程序 5.13 / 5.{0} ", max));
                // Saves every settings change made during the session, including FirstClose and
                // flags such as FAQSignButton and ToolSignButton.
                Properties.Settings.Default.Save();
                mNotifyIcon.Dispose();
                LogHelper.Loginfo.Info(string.Format("关闭程序 5.14 / 5.{0} ", max));
            } catch (Exception ex) {
                LogHelper.Loginfo.Info(string.Format("关闭程序 5.15 / 5.{0} ", max));
                LogHelper.WriteLog("CloseAppAll", ex);
            } finally {
                LogHelper.Loginfo.Info(string.Format("关闭程序 5.16 / 5.{0} ", max));
            }
        }

        private void Exit_Click(object sender, System.EventArgs e) {
            CloseTheApp();
        }

        private void NotifyIcon_MouseDBClick(object sender, System.Windows.Forms.MouseEventArgs e) {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
                ShowMainWindow();
        }

        /// <summary>
        /// Show alone does not restore a minimized window, so WindowState is set back to Normal
        /// before Activate and Focus bring it forward.
        /// </summary>
        public void ShowMainWindow() {
            Show();
            WindowState = WindowState.Normal;
            Activate();
            this.Focus();
        }

        #region 窗口载入，GUID载入
        /// <summary>
        /// The message hook has to be added here: PresentationSource.FromVisual returns null until
        /// the window has a Win32 handle, and then EnableWndProc would silently add nothing.
        /// </summary>
        private void MainWindowLoaded(object sender, RoutedEventArgs e) {
            LogHelper.Loginfo.Info("MainWindowLoaded开始");

            NativeInterfaces.EnableBlur(this);
            EnableWndProc();
            CheckSteamDrivers();
            SteamVRSettingManager.CheckMutiHandDriver();
            SteamVRSettingManager.CheckEnableValrevioHand();
            LogHelper.Loginfo.Info("MainWindowLoaded结束");
            ToolWnd.CreateInstance();
            // The main page raises UserGuidStart when the hint tour should start, and ShowGuid
            // then builds and shows its first step.
            theMainPage.UserGuidStart += TheMainPage_UserGuidStart;
        }

        private void TheMainPage_UserGuidStart() {
            ShowGuid();
        }
        #endregion

        #region 检测第三方驱动
        /// <summary>
        /// Driver folder names that are not reported. The HashSet uses the default case-sensitive
        /// comparer, so the entries must stay lower case to match the ToLower().Trim() names they
        /// are compared with.
        /// </summary>
        private static HashSet<string> _filterDrivers = new HashSet<string>(new[] {
            "oculus_legacy",
            "gamepad",
            "htc",
            "oculus",
            "null",
            "lighthouse",
            "phonevr",
            "indexcontroller",
            "indexhmd",
            "tundra_labs"
        });
        public void CheckSteamDrivers() {
            // The disk scan runs on a pool thread, so the UI is not blocked. The window is created
            // through Dispatcher.BeginInvoke because WPF windows must be built on the UI thread.
            System.Threading.ThreadPool.QueueUserWorkItem(o => {
                try {
                    // The Steam path is joined with plain string concatenation, so it must end in
                    // a separator for this folder to be found.
                    if (Directory.Exists(ValrevioWpfCommon.CommonFun.GetSteamPath() + "steamapps\\common\\SteamVR\\drivers")) {
                        DirectoryInfo info = new DirectoryInfo(ValrevioWpfCommon.CommonFun.GetSteamPath() + "steamapps\\common\\SteamVR\\drivers");
                        DirectoryInfo[] dirs = info.GetDirectories();
                        bool show = false;
                        string names = "";
                        for (int i = 0; i < dirs.Length; i++) {
                            string name = dirs[i].Name.ToLower().Trim();
                            if (_filterDrivers.Contains(name)) {
                                continue;
                            } else {
                                names += name + ",";
                                show = true;
                            }
                        }
                        if (show) {
                            Dispatcher.BeginInvoke(new Action(() => {
                                // The names were collected as "name," each time, so the last comma
                                // is cut off. Example: folders htc, FooDrv and bar give
                                // "foodrv,bar," and the window shows "foodrv,bar". The window only
                                // opens when show is true, which means names is not empty here.
                                CheckSteamDrivers win = new CheckSteamDrivers(names.Substring(0, names.Length - 1));
                                win.Show();
                            }));
                        }
                    }
                } catch (Exception e) {
                    LogHelper.Logerror.Error("检测第三方驱动失败", e);
                }
            });
        }
        #endregion

        #region 拷贝驱动代码
        /// <summary>
        /// Copies srcPath as a folder into aimPath. Example: copyDir(C:\a\drv, D:\out) creates
        /// D:\out\drv\, copies each file there with overwrite, and recurses, so C:\a\drv\bin ends
        /// up in D:\out\drv\bin\.
        /// </summary>
        public void copyDir(string srcPath, string aimPath) {
            try {
                if (!Directory.Exists(aimPath)) {
                    Directory.CreateDirectory(aimPath);
                }
                // 得到源目录的文件列表，该里面是包含文件以及目录路径的一个数组
                string fileName = Path.Combine(aimPath, Path.GetFileName(srcPath));
                if (Directory.Exists(srcPath)) {
                    // The trailing separator matters, because files below are copied to fileName
                    // plus the bare file name with no Path.Combine.
                    fileName = fileName + Path.DirectorySeparatorChar;
                }
                if (!Directory.Exists(fileName)) {
                    Directory.CreateDirectory(fileName);
                }
                // If srcPath is a file, this throws and the catch logs it. An exception anywhere
                // in the loop stops the remaining entries at this level, while a failure inside a
                // recursive call is caught by that call.
                string[] fileList = Directory.GetFileSystemEntries(srcPath);
                //遍历所有的文件和目录
                foreach (string file in fileList) {
                    //先当作目录处理如果存在这个目录就递归Copy该目录下面的文件
                    if (Directory.Exists(file)) {
                        copyDir(file, fileName);
                    }
                    //否则直接Copy文件
                    else {
                        File.Copy(file, fileName + Path.GetFileName(file), true);
                    }
                }
            } catch (Exception ex) {
                LogHelper.WriteLog("无法复制", ex);
                Console.WriteLine("无法复制" + ex.Message);
            }

        }
        #endregion

        //页面关闭时候控制最小化按钮
        private void OnCloseBtnClicked(object sender, RoutedEventArgs e) {
            // On the first close, a CloseWindow dialog opens at the main window's position.
            // Cancelling it does nothing. Confirming it clears FirstClose and then applies
            // AppCloseType: "Close" exits the app, any other value hides the window to the tray.
            if (Properties.Settings.Default.FirstClose) {
                CloseWindow close = new CloseWindow();
                close.Left = Left;
                close.Top = Top;

                if (close.ShowDialog().Value) {
                    Properties.Settings.Default.FirstClose = false;
                    if (Properties.Settings.Default.AppCloseType == "Close") {
                        CloseTheApp();
                    } else {
                        Hide();
                    }
                }
            } else {

                if (Properties.Settings.Default.AppCloseType == "Close") {
                    CloseTheApp();
                } else {
                    Hide();
                }
            }
        }

        private void TitalBar_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                // DragMove needs the left button to be down, so the check keeps it from being
                // called in any other state.
                DragMove();
            }
        }

        private void EnableWndProc() {
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;

            if (source != null && true) {
                IntPtr handle = source.Handle;

                // handled is never set and every message goes back to normal WPF processing; the
                // hook only adds side effects for the two numbers it checks.
                source.AddHook(WndProc);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            if (msg == 0x0401) {
                ShowMainWindow();
            } else if (msg == 0x401 + 4) {
                if (TheWifiDevPage != null) {
                    string ip = GlobalParameters.Instance.CurrentConnectIp;
                    if (!string.IsNullOrEmpty(ip) && ip != "127.0.0.1") {
                        CommonHelper.cli.SendLowNetwork(ip);
                    }
                }
            }
            return hwnd;
        }

        private void OnSettingClicked(object sender, RoutedEventArgs e) {
            // Holding left Ctrl and left Alt while clicking turns the settings button into the
            // hidden log-packing command, and no statistics are recorded for that click.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt)) {
                this.PackageLogs();
            } else {
                //埋点
                var saveInfo = DataRecords.SaveInfo.ClickBase.CreateInstance(DravoRix.ButtonTypes.SetupButton);
                DataRecords.DataStatistics.Instance.SaveBase(saveInfo);

                SettingBtn.Focusable = false;

                CommonHelper.RestoreAffterShowDialog(SettingWnd.CreateInstance());
                SettingWnd.CreateInstance().Show();
                // The main window stops taking mouse hits once the settings window is shown.
                this.IsHitTestVisible = false;
            }
        }

        private void OnMinSizeClicked(object sender, RoutedEventArgs e) {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// The Closing event is always cancelled and the window hidden, so closing it only sends it
        /// to the tray. A real exit has to go through CloseTheApp.
        /// </summary>
        private void OnMainWndClosing(object sender, System.ComponentModel.CancelEventArgs e) {
            Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// 点击nolo home切换调试面板的显示
        /// </summary>
        private void OnLogoMouseUp(object sender, MouseButtonEventArgs e) {
            // The debug panel starts collapsed in the constructor and only toggles when left Ctrl
            // and left Alt are held while the logo is clicked.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt)) {
                if (DebugGrid.Visibility == Visibility.Visible) {
                    DebugGrid.Visibility = Visibility.Collapsed;
                } else {
                    DebugGrid.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 打开设备摆正工具
        /// </summary>
        private void OnSettCenterClicked(object sender, RoutedEventArgs e) {
            var catrack = new HmdXYZ();
            catrack.Show();
        }


        #region 帮助
        private void button_Click(object sender, RoutedEventArgs e) {

            //埋点
            var saveInfo = DataRecords.SaveInfo.ClickBase.CreateInstance(DravoRix.ButtonTypes.HelpButton);
            DataRecords.DataStatistics.Instance.SaveBase(saveInfo);

            // Clears the help-button marker flag; it is saved to settings during shutdown.
            Properties.Settings.Default.FAQSignButton = false;

            string urlStr = "";
            // Only the exact value "zh_CN" picks the Chinese page; every other language gets the
            // English one.
            if (Properties.Settings.Default.Language == "zh_CN") {
                urlStr = "https://www.vendor.example/steamfaq?lang=zh_CN";
            } else {
                urlStr = "https://www.vendor.example/steamfaq?lang=en_US";
            }

            TheApp.ProcessStart(urlStr);
        }
        #endregion
        #region 工具
        private void button_Click_TOOL(object sender, RoutedEventArgs e) {
            Properties.Settings.Default.ToolSignButton = false;

            CommonHelper.RestoreAffterShowDialog(ToolWnd.CreateInstance());
            ToolWnd.CreateInstance().Show();
            this.IsHitTestVisible = false;

        }
        #endregion
        #region 数据操作页面
        private void OnDataOperationBtnClicked(object sender, RoutedEventArgs e) {
            // The window is created once, kept in the field and reused, so later clicks show and
            // activate the same instance.
            if (DataOperationWnd == null) {
                DataOperationWnd = new DataOperationWnd();
            }

            DataOperationWnd.Show();
            DataOperationWnd.Activate();
        }

        #endregion
        #region 外部程序日志抓取

        /// <summary>
        /// 启动子线程
        /// </summary>
        public void StartConsoleExe() {
            var thread = new System.Threading.Thread(ConsoleExeThreadStart);
            // A background thread, so this thread does not keep the process alive during shutdown.
            thread.IsBackground = true;
            thread.Start();
        }

        public void StopConsoleExe() {
            try {
                // Kills only a previous cmd.exe that is still running. Failures are logged and not
                // rethrown, because ConsoleExeThreadStart calls this both before starting and in
                // its catch.
                if (null != m_UpdateProcess && !m_UpdateProcess.HasExited) {
                    m_UpdateProcess.Kill();
                }
            } catch (Exception e) {
                LogHelper.Logerror.Info("杀死7z进程失败", e);
            }
        }

        private void ConsoleExeThreadStart() {
            try {
                StopConsoleExe();

                // Standard input and output are redirected with no window, so PackageLogs can type
                // commands into this cmd.exe and every output line ends up in the log.
                m_UpdateProcess = new Process();
                m_UpdateProcess.StartInfo.FileName = "cmd.exe";
                m_UpdateProcess.StartInfo.UseShellExecute = false;        // 不启用shell启动进程 
                m_UpdateProcess.StartInfo.RedirectStandardOutput = true;  // 允许外部程序重定向输出信息
                m_UpdateProcess.StartInfo.RedirectStandardInput = true;   // 接受来自调用程序的输入信息 
                m_UpdateProcess.StartInfo.CreateNoWindow = true;          // 不显示程序窗口
                m_UpdateProcess.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory + @"\VsEnviroment";

                m_UpdateProcess.Start();
                // Set only after Start returns, so the UI thread in PackageLogs does not write to
                // StandardInput before the process exists.
                m_StartProcessEvent.Set();

                StreamReader reader = m_UpdateProcess.StandardOutput;
                // EndOfStream becomes true once cmd.exe exits, which happens after PackageLogs
                // sends "exit"; until then this thread copies each line to the log.
                while (!reader.EndOfStream) {
                    string line = reader.ReadLine();
                    LogHelper.Loginfo.Info(line);
                }
            } catch (Exception ex) {
                StopConsoleExe();
                LogHelper.Logerror.Error("监听子进程出错:" + ex.Message, ex);
                m_StartProcessEvent.Set();
            }
        }
        #endregion
        
        private void PackageLogs() {
            try {
                string fileName = "galvafenlogs_";
                fileName = fileName + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";
                //临时目录
                string appDir = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "belderix");
                if (Directory.Exists(appDir)) {
                    CommonHelper.ClearFolder(appDir);
                } else {
                    Directory.CreateDirectory(appDir);
                }
                //复制exe同目录下的日志文件到临时目录
                try {
                    DirectoryInfo appDirInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                    foreach (FileInfo fileInfo in appDirInfo.GetFiles("*.log", SearchOption.AllDirectories)) {
                        // Removing the lower-cased base directory leaves a relative path. Because
                        // BaseDirectory ends with a separator, the result has no leading
                        // backslash, and the copies are placed under exe\ with lower-case names.
                        string relativePath = fileInfo.FullName.ToLower().Replace(AppDomain.CurrentDomain.BaseDirectory.ToLower(), "");
                        string targetPath = Path.Combine(appDir, @"exe", relativePath);//添加exe文件夹
                        string targetDir = Path.GetDirectoryName(targetPath);
                        if (!Directory.Exists(targetDir)) {
                            Directory.CreateDirectory(targetDir);
                        }
                        fileInfo.CopyTo(targetPath, true);
                    }
                } catch (Exception e) {
                    LogHelper.Loginfo.Info("复制程序目录下的日志文件到临时目录失败", e);
                }
                //复制%localappdata%\galvafen文件夹下的日志文件到临时目录（数据中心安装的SDK生成的日志文件会被一起打包）
                try {
                    // CommonHelper.ExeName under LocalApplicationData is searched recursively for
                    // *.log files, which keep their relative folder layout in the staging folder.
                    string localAppDataDir = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), CommonHelper.ExeName);
                    DirectoryInfo localAppDataDirInfo = new DirectoryInfo(localAppDataDir);
                    foreach (FileInfo fileInfo in localAppDataDirInfo.GetFiles("*.log", SearchOption.AllDirectories)) {
                        string relativePath = fileInfo.FullName.ToLower().Replace(localAppDataDir.ToLower(), "");
                        // This folder path has no trailing separator, so the relative path starts
                        // with a backslash. Path.Combine would treat it as rooted and drop appDir,
                        // which is why the backslash is removed.
                        if (relativePath.StartsWith(@"\")) {
                            relativePath = relativePath.Remove(0, 1);
                        }
                        string targetPath = Path.Combine(appDir, relativePath);
                        string targetDir = Path.GetDirectoryName(targetPath);
                        if (!Directory.Exists(targetDir)) {
                            Directory.CreateDirectory(targetDir);
                        }
                        fileInfo.CopyTo(targetPath, true);
                    }
                } catch (Exception e) {
                    LogHelper.Loginfo.Info(@"复制%localappdata%\galvafen文件夹下的日志文件到临时目录失败", e);
                }

                //复制\steam\logs\vrserver.txt文件到临时目录
                try {
                    string vrserverLog = ValrevioWpfCommon.CommonFun.GetSteamPath() + @"logs\vrserver.txt";
                    // Copied only if the file exists; a failure is logged and packing continues
                    // with what has been staged.
                    if (File.Exists(vrserverLog)) {
                        FileInfo fileInfo = new FileInfo(vrserverLog);
                        string targetPath = Path.Combine(appDir, "vrserver.txt");
                        fileInfo.CopyTo(targetPath, true);
                    }
                } catch (Exception e) {
                    LogHelper.Loginfo.Info(@"复制steam\logs\vrserver.txt文件夹下的日志文件到临时目录失败", e);
                }

                // Reset before the thread starts and Wait after it, so the commands below only go
                // to a cmd.exe that is already running, or to the failed one when startup threw.
                m_StartProcessEvent.Reset();
                StartConsoleExe();
                m_StartProcessEvent.Wait();

                // The zip is written to the user's desktop, named galvafenlogs_ plus a
                // yyyyMMddHHmmss timestamp.
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName);

                // The command runs inside the redirected cmd.exe, so cmd expands %temp%\belderix
                // to the same folder as appDir. The working directory is VsEnviroment, and cmd
                // looks in the current directory first when it resolves "7z".
                string exec = "7z a \"" + fileName + "\"  %temp%\\belderix\\*";
                LogHelper.Loginfo.Info(exec);
                m_UpdateProcess.StandardInput.WriteLine(exec);//待压缩更新包文件
                // The staged files are deleted after the archive command and in the same cmd
                // session, so cmd runs them in order.
                exec = "del /f /s /q %temp%\\belderix\\*.*";
                LogHelper.Loginfo.Info(exec);
                m_UpdateProcess.StandardInput.WriteLine(exec);//删除临时目录的文件

                m_UpdateProcess.StandardInput.WriteLine("exit");

                // The message appears as soon as the commands are written; cmd.exe runs them on
                // its own thread, so the zip may still be in progress at this point.
                CustomMessageBox.Show("日志文件打包成功，文件位置为：" + fileName);
            } catch (Exception e) {
                LogHelper.WriteLog("打包日志文件失败", e);
            }
        }

        /// <summary>
        /// The hint tour: one step under the tutorial button, the help button and the user-manual
        /// button, with the texts of the string resources.
        /// </summary>
        private void ShowGuid() {
            string back = FindResource("GuidBack").ToString();
            list = new List<Utils.GuidVo> {
                new Utils.GuidVo { Content = FindResource("GuidStep1").ToString(), BtnLeftContent = back, BtnContent = FindResource("GuidNext").ToString() },
                new Utils.GuidVo { Content = FindResource("GuidStep2").ToString(), BtnLeftContent = back, BtnContent = FindResource("GuidNext").ToString() },
                new Utils.GuidVo { Content = FindResource("GuidStep3").ToString(), BtnLeftContent = back, BtnContent = FindResource("GuidDone").ToString() },
            };
            // index is reset before the first show call, which then displays step 1 and sets index
            // to 1.
            index = 0;
            // The earlier steps are cleared and both overlay layers are made visible before the
            // first step is placed.
            can.Children.Clear();
            bor.Visibility = Visibility.Visible;
            can.Visibility = Visibility.Visible;
            show(1, list[0].Content, list[0].BtnLeftContent, list[0].BtnContent);
        }

        private void show(int setup, string txt, string left, string right, Visibility vis = Visibility.Visible) {
            if (setup == 1) {
                // On step 1 the vis argument is forced to Collapsed before Setup1 receives it, and
                // only steps after the first get a back handler.
                vis = Visibility.Collapsed;
            }
            var control = new NOLOUserControl.MainWindowSetup.Setup1(txt, left, right, setup, vis);
            control.nextHintEvent += Hit_nextHintEvent;
            if (setup > 1) {
                control.backHintEvent += Fe_backHintEvent;
            }

            string txtName = "";
            // The target button is picked by index before it is increased: 0 is JiaoCheng, 1 is
            // button, 2 is userbootbtn, matching the three list entries.
            if (index == 0) {
                txtName = "JiaoCheng";
            }
            if (index == 1) {
                txtName = "button";
            }
            if (index == 2) {
                txtName = "userbootbtn";
            }
            var targetButton = Common.UIHelper.FindChild<Button>(this, txtName);
            var position = targetButton.TransformToAncestor(Window.GetWindow(targetButton)).Transform(new Point(0, 0));
            Canvas.SetTop(control, position.Y + 30);
            // Places the step 30 units below the button's top and centres it horizontally on the
            // button. Example: a button at X = 400 that is 40 wide with a 200-wide control gives
            // Left = 400 - (200 - 40) / 2 = 320.
            Canvas.SetLeft(control, position.X - (control.Width - targetButton.ActualWidth) / 2);
            can.Children.Add(control);
            // After adding, index points to the next step, so the next handler can show
            // list[index] directly.
            index++;
        }

        // 上一步
        private void Fe_backHintEvent() {
            can.Children.Clear();
            // Going back while the last step is shown closes the overlay and runs
            // CommonHelper.ShowAd on a pool thread. The adorner is shown on the UI thread, and
            // only if an ad came back and the main window is still visible.
            if (index == list.Count) {
                bor.Visibility = Visibility.Collapsed;
                can.Visibility = Visibility.Collapsed;
                can.Children.Clear();

                System.Threading.Tasks.Task.Run(() => {
                    var isloadad = CommonHelper.ShowAd();
                    if (isloadad != null) {
                        Dispatcher.Invoke(() =>
                        {
                            if (TheApp.TheMainWindow.Visibility == Visibility.Visible)
                            {
                                AdAdornerHelper.ShowHideAdorner(true, isloadad.jumpurl, isloadad.id);
                            }
                        });
                    }
                });

                return;
            }
            // index is one past the step on screen, so going back to the previous step subtracts
            // 2. Example: on step 2 index is 2, it becomes 0, and show(1, list[0]) shows step 1
            // and sets index back to 1.
            if (index > 1) {
                index -= 2;
            } else {
                index = 0;
            }
            show(index + 1, list[index].Content, list[index].BtnLeftContent, list[index].BtnContent, System.Windows.Visibility.Visible);
        }

        //下一步
        private void Hit_nextHintEvent() {
            // Next on the last step hides the main window and opens the mode-selection dialog.
            // Confirming it opens UserBoot as a modal dialog; cancelling it shows the main window
            // again.
            if (index == list.Count) {
                TheApp.TheMainWindow.Hide();
                bor.Visibility = Visibility.Collapsed;
                can.Visibility = Visibility.Collapsed;
                can.Children.Clear();

                SelectVRorPC_YouXian_Set window = new SelectVRorPC_YouXian_Set();
                if (window.ShowDialog().Value) {
                    var boot = new UserBoot();
                    boot.ShowDialog();
                }
                else {
                    TheApp.TheMainWindow.Show();
                }
            } else {
                can.Children.Clear();
                // Otherwise the step at index, which is the one after the displayed step, is shown
                // with setup number index + 1.
                show(index + 1, list[index].Content, list[index].BtnLeftContent, list[index].BtnContent, System.Windows.Visibility.Visible);
            }
        }

        private void Link_Click(object sender, RoutedEventArgs e) {
            // Closes the tour overlay without touching index; ShowGuid resets it the next time the
            // tour starts.
            bor.Visibility = Visibility.Collapsed;
            can.Visibility = Visibility.Collapsed;
            can.Children.Clear();
        }

        /// <summary>
        /// 开发者窗口
        /// </summary>
        private void BtnShowDebugWindow_OnClick(object sender, RoutedEventArgs e) {
            // Each developer button opens a new window instance on every click; none of them are
            // reused.
            new DebugWindow().Show();
        }
        private void BtnDebugZmq_OnClick(object sender, RoutedEventArgs e) {
            new DebugZMQWindow().Show();
        }
        private void BtnOpenHardwareDebug_OnClick(object sender, RoutedEventArgs e) {
            new DataOperationWnd1().Show();
        }

        /// <summary>
        /// Opens a new chart window on every click, like the other debug buttons.
        /// </summary>
        private void BtnLineChart_OnClick(object sender, RoutedEventArgs e) {
            new RenvoLor.ChartWindow().Show();
        }
    }
}
