/*
 * Runs a first-run setup wizard window in which a tab control steps the user through pages and
 * SetPage colours a two-segment progress bar to match. The start button calls JianCe, which checks
 * the graphics card and its driver against a list from CommonHelper, the display output on
 * desktops, the Windows version, and whether Steam and SteamVR are installed. It then shows either
 * a success grid or a failure grid with repair links. The next button re-runs JianCe or moves on,
 * depending on the caption JianCe gave it. A hook on the window's message loop lets a custom
 * message bring up the main window, and closing returns to the main window or shuts the
 * application down.
 */
using log4net;
using GALVAFEN.Utils;
using GALVAFEN.CoreFiles;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using OBTAVEX;
using System.Security.Cryptography.X509Certificates;
using GALVAFEN.Model;
using GALVAFEN.Dialogs;
using System.ServiceProcess;
using System.Net.Http;
using System.Windows.Threading;

namespace GALVAFEN
{
    /// <summary>
    /// UserBootForSonic.xaml 的交互逻辑
    /// </summary>
    public partial class UserBootForSonic : Window
    {
        Utils.GifImage gifImage;
        /// <summary>
        /// Driver download page chosen by JianCe when a matched card's driver is older than the
        /// listed version; it stays empty otherwise, and the repair-link handler does nothing while
        /// it is empty.
        /// </summary>
        String xiankaupdateurl = "";
        /// <summary>
        /// Shrinks the window to fit the work area while keeping the 900:560 aspect ratio used in
        /// both branches.
        /// </summary>
        public UserBootForSonic()
        {

            LogHelper.Loginfo.Info("UserBootForSonic 开始");
            InitializeComponent();
          
            CloseBtn.Focusable = false;
            double WindowsWidth = System.Windows.SystemParameters.WorkArea.Width;//获取工作区宽度
            double WindowsHight = System.Windows.SystemParameters.WorkArea.Height;//获取工作区高度
            // Example: a work area 800 wide turns a 900-wide window into 800 by 800*560/900, about
            // 497.8. The height test below then runs on that new height.
            if (this.Width > WindowsWidth)
            {
                this.Width = WindowsWidth;
                this.Height = WindowsWidth * 560 / 900;
            }
            // Runs after the width fit, so a window that is still too tall is scaled down again
            // from the height.
            if (this.Height > WindowsHight)
            {
                this.Height = WindowsHight;
                this.Width = WindowsHight * 900 / 560;
            }
            LogHelper.Loginfo.Info("UserBoot结束");
          
        }
        /// <summary>
        /// Dragging anywhere the handler is attached moves the borderless window, but only while
        /// the left button is held.
        /// </summary>
        private void OnMouseMoveWindow(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void OnMinSizeClicked(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Closes this wizard and, if a main window exists, shows it in its place.
        /// </summary>
        private void ShowWindow()
        {
            this.Close();
            TheApp.TheMainWindow?.Show();
        }

        /// <summary>
        /// Without a main window there is nothing to return to, so closing the wizard ends the
        /// whole application.
        /// </summary>
        private void OnCloseBtnClicked(object sender, RoutedEventArgs e)
        {
            if (TheApp.TheMainWindow != null)
            {
                ShowWindow();
            }
            else
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Hooks the message loop here because the window needs its native handle, which exists
        /// only once it is loaded. It then starts on the first tab with the progress bar hidden.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.EnableWndProc();
            tab.SelectedIndex = 0;
            SetPage(0);
            vrMarchineLine1.Visibility = Visibility.Visible;
        }
        private void EnableWndProc()
        {
            // PresentationSource.FromVisual returns null before the window has a native source, in
            // which case no hook is added.
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            if (hwndSource != null)
            {
                IntPtr hWnd = hwndSource.Handle;
                hwndSource.AddHook(new HwndSourceHook(this.WndProc));
            }
        }
        /// <summary>
        /// Hook on the native message loop. The custom message asks the main window to show itself,
        /// and handled is never set, so every message still reaches normal processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const Int32 WM_CUSTOM = 0x0401;
            if (msg == WM_CUSTOM)
            {
                TheApp.TheMainWindow.ShowMainWindow();
            }
            return hwnd;
        }
        /// <summary>
        /// Start button: it restyles the end button, picks the connection picture for the current
        /// language, runs the checks, and then moves one tab forward with the first progress
        /// segment lit.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.EndBtn.Style = (Style)FindResource("NextButton2");
            this.EndBtn.SetResourceReference(ContentControl.ContentProperty, "UserBoot12_8");
            if (CommonHelper.IsLanguageZhCN)
            {
                this.tab10connect.Source = new BitmapImage(new Uri(@"pack://application:,,,/Assets/PC18/pic-connect-st-zh.png"));
            }
            else
            {
                this.tab10connect.Source = new BitmapImage(new Uri(@"pack://application:,,,/Assets/PC18/pic-connect-st-en.png"));
            }
            // A failure inside JianCe is only logged, so the wizard still advances and shows
            // whatever state the checks reached.
            try
            {
                JianCe();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("JianCe", ex);
            }

            tab.SelectedIndex = tab.SelectedIndex + 1;
            SetPage(1);

        }
        /// <summary>
        /// Resets both progress segments to the dark colour first, so only the segment for the
        /// given step is lit. Step 0 hides the whole bar, and values other than 0, 1 and 2 leave
        /// both segments dark.
        /// </summary>
        public void SetPage(int num)
        {
            probar1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212328"));
            probar2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212328"));
            probar.Visibility = Visibility.Visible;
            if (num == 0)
            {
                probar.Visibility = Visibility.Hidden;
            }
            else if (num == 1)
            {
                probar1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF6600"));
            }
            else if (num == 2)
            {
                probar2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF6600"));
            }
        }

        /// <summary>
        /// Runs every environment check and fills the result page. Each check shows either its pass
        /// mark (s1..s6) or its fail mark (s11..s66). Any failure clears the local flag first,
        /// which decides between the success and failure grids at the end. It is called again by
        /// index2next_Click to re-check.
        /// </summary>
        private void JianCe()
        {
            // Set when the last scanned card with one of the two brand strings is the non-nvidia
            // one; the Windows 7 branch uses it to fail that case.
            bool shuanka = false;
            LogHelper.Loginfo.Info("引导开始检测");
            Title1.Text = Application.Current.Resources["UserBoot2_1"] as string;

            // All marks and repair links are hidden first, so a re-run shows only the results of
            // this pass.
            refBtn_Copy2.Visibility = Visibility.Hidden;//修复显卡
            refBtn_Copy.Visibility = Visibility.Hidden;
            refBtn_Copy1.Visibility = Visibility.Hidden; s1.Visibility = Visibility.Hidden;
            s11.Visibility = Visibility.Hidden;
            s2.Visibility = Visibility.Hidden;
            s22.Visibility = Visibility.Hidden;
            s3.Visibility = Visibility.Hidden;
            s33.Visibility = Visibility.Hidden;
            s4.Visibility = Visibility.Hidden;
            s44.Visibility = Visibility.Hidden;
            s5.Visibility = Visibility.Hidden;
            s55.Visibility = Visibility.Hidden;
            s6.Visibility = Visibility.Hidden;
            s66.Visibility = Visibility.Hidden;
            // Starts true and is cleared by any failed check; it is never set back to true within
            // a run.
            bool first = true;
            x8.Content = "NVIDIA GTX1050 & AMD RX560";
            string shukatmpXianka = "";
            string shukatmpExpectedVersion = "";

            // List of supported cards with expected driver versions; null skips the card scan and
            // leaves the result at 0.
            RootGraphicsCards rootGraphicsCards = CommonHelper.GetRootGraphicsCards(false);


            // 0 means no supported card was matched, 1 means matched with a new enough driver (or
            // no version required), and 2 means matched but the driver is older than listed.
            int xiankaversionresult = 0;
            if (rootGraphicsCards != null)
            {
                try
                {

                    // Each adapter is compared with every list entry. The scan stops at the first
                    // adapter that reaches result 1; result 2 keeps scanning, so a later match can
                    // still turn it into 1.
                    foreach (var XianKaInfo in CommonHelper.GetManagementObject())
                    {
                        var xiankaName = XianKaInfo.Name.ToLower();
                        var xiankaDescription = XianKaInfo.Description.ToLower();
                        var xiankaDriverVersion = XianKaInfo.DriverVersion;

                        

                        // Name and description are joined and lowercased, so the list's number,
                        // type and brand may each appear in either field.
                        var xianka = (xiankaName + xiankaDescription).ToLower();
                        // These two fields are overwritten for every card. After the scan they
                        // hold the card where it stopped (result 2 puts back the last NVIDIA or
                        // Radeon card), and XIANKA.Text is then passed to the display-output check.
                        this.XIANKA.Text = XianKaInfo.Name;
                        this.QUDONG.Text = xiankaDriverVersion;
                        LogHelper.Loginfo.Info("本机显卡" + xianka);
                        var product = "VR一体机";

                        // Remembers the last card carrying one of the two brand strings, with a
                        // display version, for results 0 and 2.
                        if (xianka.Contains("nvidia") || xianka.Contains("radeon"))
                        {
                            shukatmpXianka = XianKaInfo.Name;
                            shukatmpExpectedVersion = XianKaInfo.DriverVersion;
                            if (xianka.Contains("nvidia"))
                            {
                                // Turns the driver version into the form compared with the list.
                                // For "31.0.15.3161" the pattern matches "15.3161" and the split
                                // gives "15" and "3161". The result is the last digit of "15" plus
                                // "31", a dot, and "61", which is "531.61".
                                var verionlist = Regex.Match(xiankaDriverVersion, @"\d{1,5}.\d{1,5}$").Value.Split('.');
                                shukatmpExpectedVersion = verionlist[0]
                                        .Substring(verionlist[0].Length - 1, 1)
                                        + verionlist[1].Substring(0, 2) + "."
                                        + verionlist[1].Substring(2);
                                // A value from an earlier adapter is overwritten here, so only the
                                // last branded card decides this flag.
                                shuanka = false;
                                LogHelper.Loginfo.Info("本机显卡是nvidia版本号" + shukatmpExpectedVersion);
                            }
                            else
                            {

                                shuanka = true;
                                LogHelper.Loginfo.Info("本机显卡是amd版本号" + shukatmpExpectedVersion);
                            }
                        }

                        // An entry matches only when its equipment type equals the product string
                        // and the card text contains its number, its type and its brand word.
                        for (int i = 0; i < rootGraphicsCards.pchGraphicsCardsInfo.Count; i++)
                        {
                            // List entries whose brand is "amd" are matched against "radeon" in
                            // the card text; any other brand is treated as "nvidia".
                            var brand = rootGraphicsCards.pchGraphicsCardsInfo[i].graphicscardbrand.ToLower() == "amd" ? "radeon" : "nvidia";
                            if (rootGraphicsCards.pchGraphicsCardsInfo[i].equipmenttype.ToLower() == product.ToLower() &&
                                xianka.Contains(rootGraphicsCards.pchGraphicsCardsInfo[i].graphicscardnumber.ToLower())
                                && xianka.Contains(rootGraphicsCards.pchGraphicsCardsInfo[i].graphicscardtype.ToLower())
                                && xianka.Contains(brand)
                                )
                            {
                                LogHelper.Loginfo.Info("找到了匹配的支持显卡信息！");
                                // An empty version in the list accepts any driver for that card.
                                if (rootGraphicsCards.pchGraphicsCardsInfo[i].driveversion == "")
                                {
                                    xiankaversionresult = 1;
                                    break;
                                }
                                else
                                {
                                    String shuzhangshangban = "";
                                    String shuzhangfuwuqi = "";
                                    if (brand == "nvidia")
                                    {
                                        // Same conversion as above, applied to this card. A last
                                        // group with fewer than two digits makes Substring throw,
                                        // which ends the whole scan through the catch below with
                                        // the result reached so far.
                                        var verionlist = Regex.Match(xiankaDriverVersion, @"\d{1,5}.\d{1,5}$").Value.Split('.');
                                        shuzhangshangban = verionlist[0]
                                                .Substring(verionlist[0].Length - 1, 1)
                                                + verionlist[1].Substring(0, 2) + "."
                                                + verionlist[1].Substring(2);
                                        shuzhangfuwuqi = rootGraphicsCards.pchGraphicsCardsInfo[i].driveversion;
                                        this.QUDONG.Text = shuzhangshangban;
                                    }
                                    else
                                    {
                                        // The non-nvidia branch compares the raw driver version as
                                        // reported, without conversion.
                                        shuzhangshangban = xiankaDriverVersion;
                                        shuzhangfuwuqi = rootGraphicsCards.pchGraphicsCardsInfo[i].driveversion;
                                    }
                                    // System.Version needs two to four numeric parts, so a version
                                    // string that cannot be parsed throws into the same catch.
                                    var localVersion = new Version(shuzhangshangban);

                                    var serverVersion = new Version(shuzhangfuwuqi);
                                    s2.Visibility = Visibility.Visible;
                                    LogHelper.Loginfo.Info("本机版本号" + localVersion + "服务端版本号" + serverVersion);
                                    // Example: a local version of 531.61 against a listed 531.18
                                    // gives result 1 and stops checking list entries. Against
                                    // 536.23 it gives result 2.
                                    if (localVersion >= serverVersion)
                                    {
                                        xiankaversionresult = 1;
                                        break;
                                    }
                                    else
                                    {
                                        // The loop keeps going after an outdated match, so another
                                        // entry or adapter can still lift the result to 1.
                                        xiankaversionresult = 2;
                                        if (xianka.Contains("nvidia"))
                                        {
                                            xiankaupdateurl = "https://www.nvidia.cn/Download/index.aspx?lang=cn";
                                        }
                                        else
                                        {
                                            xiankaupdateurl = "https://www.amd.com/zh-hans/support";
                                        }
                                        
                                    }
                                }
                            }
                        }

                        // Only a full pass leaves the adapter loop early; results 0 and 2 let the
                        // remaining adapters be checked.
                        if (xiankaversionresult == 1)
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // WMI or parsing failures are logged, and the result stays at whatever value
                    // it had reached.
                    LogHelper.WriteLog("获取显卡信息出现问题WMI", ex);
                }
            }
            else
            {
                xiankaversionresult = 0;
            }
            // Maps the result to the marks. Result 0 shows the last branded card if one was seen,
            // or the "CannotTest" text otherwise. Result 2 also shows the driver repair link.
            switch (xiankaversionresult)
            {
                case 0:
                    if (shukatmpXianka != "")
                    {
                        this.XIANKA.Text = shukatmpXianka;
                        this.QUDONG.Text = shukatmpExpectedVersion;
                    }
                    else
                    {
                        this.XIANKA.Text = Application.Current.Resources["CannotTest"] as string;
                        this.QUDONG.Text = Application.Current.Resources["CannotTest"] as string;
                    }

                    s33.Visibility = Visibility.Visible;
                    s22.Visibility = Visibility.Visible; s2.Visibility = Visibility.Hidden;
                    s3.Visibility = Visibility.Hidden; first = false;
                    break;
                case 1:
                    s2.Visibility = Visibility.Visible;
                    s3.Visibility = Visibility.Visible;
                    s22.Visibility = Visibility.Hidden;
                    s33.Visibility = Visibility.Hidden;
                    break;
                case 2:
                    // Later adapters overwrote the fields, so the outdated card is shown again.
                    this.XIANKA.Text = shukatmpXianka;
                    this.QUDONG.Text = shukatmpExpectedVersion;
                    s2.Visibility = Visibility.Visible;
                    s3.Visibility = Visibility.Hidden;
                    s22.Visibility = Visibility.Hidden;
                    s33.Visibility = Visibility.Visible; refBtn_Copy2.Visibility = Visibility.Visible;
                    first = false;
                    break;
            }
            // The display output check runs only on desktops. On other machines the display row is
            // collapsed to zero height and its three elements are hidden, so it neither shows nor
            // fails.
            if (CommonHelper.IsDeskTop())
            {
                // Without a card name (the "CannotTest" text or empty) the output cannot be
                // checked, so that also counts as a failure, with its own message.
                if ((XIANKA.Text != (Application.Current.Resources["CannotTest"] as string)) && (XIANKA.Text != ""))
                {
                    // Asks whether the adapter named in XIANKA has an output attached. XIANKA
                    // holds whichever card the switch above left there.
                    if (ValrevioDevice.bAdapterHasOutPut(XIANKA.Text))
                    {
                        ConnectXsq1.Text = Application.Current.Resources["ubxianshiqi2"] as string;
                        s6.Visibility = Visibility.Visible; s66.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        s66.Visibility = Visibility.Visible; s6.Visibility = Visibility.Hidden;
                        ConnectXsq1.Text = Application.Current.Resources["ubxianshiqi2_1"] as string;
                        first = false;
                    }
                }


                else
                {
                    s66.Visibility = Visibility.Visible; s6.Visibility = Visibility.Hidden;
                    ConnectXsq1.Text = Application.Current.Resources["ubxianshiqi3"] as string;
                    first = false;
                }
            }
            else
            {
                var row1 = this.gridfail.RowDefinitions[4];
                row1.Height = new GridLength(0, GridUnitType.Pixel);
                XsqConnect1.Visibility = Visibility.Hidden;
                XsqConnect2.Visibility = Visibility.Hidden;
                XsqConnect3.Visibility = Visibility.Hidden;
            }


            // Reads the OS caption over WMI; FirstOrDefault gives null when the query returns no
            // rows, which is handled as an unknown system below.
            object name;
            using (var searcher = new System.Management.ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
            using (var collection = searcher.Get())
            {
                name = collection.Cast<System.Management.ManagementObject>()
                    .Select(x => x.GetPropertyValue("Caption"))
                    .FirstOrDefault();
            }


            if (name != null)
            {
                // The caption is lowercased and spaces are removed before matching, so "Microsoft
                // Windows 10 Pro" matches "windows10".
                if (name.ToString().ToLower().Replace(" ", "").Contains("windows10"))
                {
                    Sys.Text = "Windows10";
                    this.x7.Content = "Windows10";
                    s1.Visibility = Visibility.Visible;
                }
                else if (name.ToString().ToLower().Replace(" ", "").Contains("windows7"))
                {
                    // Windows 7 fails when the last branded card was the non-nvidia one, and x7
                    // then shows Windows10 as the required system; otherwise Windows 7 passes.
                    if (shuanka)
                    {
                        s11.Visibility = Visibility.Visible;
                        first = false;
                        this.x7.Content = "Windows10";
                    }
                    else
                    {
                        s1.Visibility = Visibility.Visible;
                        this.x7.Content = "Windows7";
                    }

                    Sys.Text = "Windows7";

                }
                else if (name.ToString().ToLower().Replace(" ", "").Contains("windows11"))
                {
                    Sys.Text = "Windows11";
                    this.x7.Content = "Windows11";
                    s1.Visibility = Visibility.Visible;
                }
                else
                {
                    // Any other system fails, and its raw caption is shown.
                    first = false;
                    Sys.Text = name.ToString();
                    s11.Visibility = Visibility.Visible;
                }
            }
            else
            {
                Sys.Text = Application.Current.Resources["UserBoot2_13"] as string;
                first = false;
                s11.Visibility = Visibility.Visible;
            }
            // Steam counts as installed only if its URL handler command exists, is not empty, and
            // names an exe file that exists on disk.
            var key = Registry.ClassesRoot.OpenSubKey(@"Steam\Shell\Open\Command");

            var shuka = "";


            if (key == null)
            {
                Steam.Text = "";
                first = false;
                s44.Visibility = Visibility.Visible;
                refBtn_Copy.Visibility = Visibility.Visible;
            }
            else
            {
                try
                {
                    // Reads the key's default value; a missing value or one that is not a string
                    // ends up in the failed state.
                    var getValue = (string)key.GetValue(null);
                    if (string.IsNullOrEmpty(getValue))
                    {
                        Steam.Text = "";
                        first = false;
                        s44.Visibility = Visibility.Visible;
                        refBtn_Copy.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        var exe = "";
                        // Splitting on quotes isolates the quoted path. For
                        // "\"X:\\Steam\\steam.exe\" \"%1\"" the first piece containing "exe" is
                        // X:\Steam\steam.exe. The first match wins, so any piece containing "exe"
                        // earlier in the command would be taken instead.
                        string[] lstr = getValue.Split(new char[] { '"' });
                        for (int i = 0; i < lstr.Length; i++)
                        {
                            if (lstr[i].Contains("exe"))
                            {
                                exe = lstr[i];
                                break;
                            }
                        }
                        // Kept so that SteamVR can be looked for under the Steam folder when its
                        // own handler key is missing.
                        shuka = exe;     
                        // A command that contains no "exe" leaves the path empty, which
                        // File.Exists reports as missing.
                        if (System.IO.File.Exists(exe))
                        {
                            Steam.Text = Application.Current.Resources["UserBoot2_14"] as string;
                            s4.Visibility = Visibility.Visible;
                            refBtn_Copy.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            Steam.Text = "";
                            first = false;
                            s44.Visibility = Visibility.Visible;
                            refBtn_Copy.Visibility = Visibility.Visible;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Steam.Text = "";
                    first = false;
                    s44.Visibility = Visibility.Visible;
                    refBtn_Copy.Visibility = Visibility.Visible;
                    LogHelper.WriteLog("JianCe1", ex);
                }

            }
            // Closes the key on both branches; a null key is skipped.
            key?.Close();
            // SteamVR is found through its own URL handler key. Without that key, it falls back to
            // the default library folder under the Steam install found above.
            var key1 = Registry.ClassesRoot.OpenSubKey(@"vrmonitor\Shell\Open\Command");

            if (key1 == null)
            {

                if (shuka != "")
                {
                    // Strips the exe name in either capitalisation, with or without a leading
                    // backslash, to get the Steam folder, then appends the SteamVR bin path and
                    // tests for vrmonitor.exe.
                    if (System.IO.File.Exists(shuka.Replace("\\Steam.exe", "").Replace("Steam.exe", "").Replace("\\steam.exe", "").Replace("steam.exe", "") + "\\steamapps\\common\\SteamVR\\bin\\win64\\vrmonitor.exe"))
                    {
                        refBtn_Copy1.Visibility = Visibility.Hidden;
                        SteamVR.Text = Application.Current.Resources["UserBoot2_14"] as string;
                        s5.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        refBtn_Copy1.Visibility = Visibility.Visible;
                        SteamVR.Text = "";
                        first = false;
                        s55.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    refBtn_Copy1.Visibility = Visibility.Visible;
                    SteamVR.Text = "";
                    first = false;
                    s55.Visibility = Visibility.Visible;
                }

            }
            else
            {
                try
                {
                    var getValue = (string)key1.GetValue(null);
                    if (string.IsNullOrEmpty(getValue))
                    {
                        refBtn_Copy1.Visibility = Visibility.Visible;
                        SteamVR.Text = "";
                        first = false;
                        s55.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        //获取其中的路径
                        var regex = Regex.Match(getValue, @"^\""(.+)bin\\([^\\]+)\\vrmonitor.exe\"" \""%1\""$");
                        // Group 1 is everything before "bin\" in the quoted vrmonitor command, and
                        // the test is for vrpathreg.exe in its win64 folder. When the pattern does
                        // not match, group 1 is empty and the test falls back to a path relative
                        // to the working directory.
                        if (System.IO.File.Exists(regex.Groups[1].Value + "bin\\win64\\vrpathreg.exe"))
                        {
                            refBtn_Copy1.Visibility = Visibility.Hidden;
                            SteamVR.Text = Application.Current.Resources["UserBoot2_14"] as string;
                            s5.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            refBtn_Copy1.Visibility = Visibility.Visible;
                            SteamVR.Text = "";
                            first = false;
                            s55.Visibility = Visibility.Visible;
                        }
                    }
                }
                catch (Exception ex)
                {
                    refBtn_Copy1.Visibility = Visibility.Visible;
                    SteamVR.Text = "";
                    first = false;
                    s55.Visibility = Visibility.Visible;
                    LogHelper.WriteLog("JianCe2", ex);
                }

            }
            key1?.Close();
            // On failure the next button gets the "UserBoot2_9" caption, which index2next_Click
            // reads as a request to re-check.
            if (first == false)
            {
                this.index2next.Content = Application.Current.Resources["UserBoot2_9"] as string;
                this.Title1.Text = Application.Current.Resources["UserBoot2_1"] as string;
                this.gridsuccess.Visibility = Visibility.Collapsed;
                this.gridfail.Visibility = Visibility.Visible;
            }
            else
            {
                // On success the check results are copied to the success grid's fields and the
                // next button is enabled with the caption that advances.
                Sys1.Text = Sys.Text;
                XIANKA1.Text = XIANKA.Text;
                QUDONG1.Text = QUDONG.Text;
                Steam1.Text = Steam.Text;
                SteamVR1.Text = SteamVR.Text;
                this.index2next.Content = Application.Current.Resources["UserBoot10PC_3"] as string;
                this.index2next.IsEnabled = true;
                Title1.Text = Application.Current.Resources["UserBoot2_17"] as string;
                this.gridsuccess.Visibility = Visibility.Visible;
                this.gridfail.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Goes back one tab with the progress bar hidden.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex -= 1;
            SetPage(0);
        }

        private void index2next_Click(object sender, RoutedEventArgs e)
        {
            // Acts on the caption JianCe set: the re-check caption runs the checks again, and any
            // other caption moves on to step 2.
            if (this.index2next.Content.ToString() == Application.Current.Resources["UserBoot2_9"] as string)
            {
                JianCe();
            }
            else
            {
                SetPage(2);
                tab.SelectedIndex += 1;
            }

        }

        /// <summary>
        /// Opens the SteamVR help dialog modally, blocking this window until it closes.
        /// </summary>
        private void refBtn_Copy1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            SteamVr steamVr = new SteamVr();
            steamVr.ShowDialog();

        }
        /// <summary>
        /// Moves between tabs without touching the progress bar.
        /// </summary>
        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex += 1;
        }

        private void ButtonPrevious_Click(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex -= 1;
        }

        private void Button_Click_15(object sender, RoutedEventArgs e)
        {
            ShowWindow();
        }

        /// <summary>
        /// Opens the driver page chosen during the last check, if any.
        /// </summary>
        private void refBtn_Copy2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (xiankaupdateurl != "")
            {
                TheApp.ProcessStart(xiankaupdateurl);
            }
        }

        /// <summary>
        /// Opens the Steam page when Steam was not found.
        /// </summary>
        private void refBtn_Copy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TheApp.ProcessStart("https://store.steampowered.com/about/");
        }

        /// <summary>
        /// Errors from opening the download page are swallowed, so a failed launch does nothing.
        /// </summary>
        private void GetOclusKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TheApp.ProcessStart("http://download.vendor.example/download/Sonic_line.html");
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Jumps straight to the tab at index 4.
        /// </summary>
        private void Button_Click_31(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex = 4;
        }

        private void Button_Click_33(object sender, RoutedEventArgs e)
        {
            ShowWindow();
        }

        /// <summary>
        /// Opens the pairing help page through TheApp.ProcessStart.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            String url = "";
            if (CommonHelper.IsLanguageZhCN)
            {
                url = "https://www.vendor.example/pairing?treeid=002_1";
            }
            else
            {
                url = "https://www.vendor.example/pairing?treeid=002_1";
            }
            TheApp.ProcessStart(url);
        }

        /// <summary>
        /// Marks every key event handled, so keyboard input does not reach the wizard's controls.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }



        /// <summary>
        /// Selects the connection-method tab by reference rather than by index.
        /// </summary>
        private void BtnGoToChooseMethod_OnClick(object sender, RoutedEventArgs e)
        {
            tab.SelectedItem = TabChooseMethod;
        }

        /// <summary>
        /// IsChecked is a nullable bool, so only a definite true chooses the wireless page; false
        /// or null both lead to the wired page.
        /// </summary>
        private void BtnMethodSelected_OnClick(object sender, RoutedEventArgs e)
        {
            var checked1 = rbtWireless.IsChecked;
            if (checked1 is true)
            {
                tab.SelectedItem = TABWirelessMethod;
            }
            else
            {
                tab.SelectedItem = TABWiredMethod;
            }
        }

        /// <summary>
        /// Steps back one tab and lights the first progress segment.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex -= 1;
            SetPage(1);
        }
    }
}
