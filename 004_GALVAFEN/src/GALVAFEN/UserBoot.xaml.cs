/*
 * Runs a multi-page first-run guide inside one borderless window. Each page is a tab of the
 * TabControl, and index n selects tab TAB(n+1); button handlers move between pages by setting
 * tab.SelectedIndex. The constructor and Button_Click pick texts, images and animations from three
 * values: whether GlobalParameters.Instance.UserGuideWifiType is "wifi", the device type in
 * Settings, and the language. Every later handler branches on those same values, so they must stay
 * unchanged while the guide is open. JianCe checks the graphics card and driver against a
 * supported-card list, the display output, the Windows edition, and Steam and SteamVR, and marks
 * each row of the check page as passed or failed. SetPage lights one of three progress dots, and
 * ShowWindow ends the guide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using GALVAFEN.Dialogs;
using GALVAFEN.Utils;
using GALVAFEN.CoreFiles;
using DravoRix;
using System.Text.RegularExpressions;
using GALVAFEN.Properties;
using GALVAFEN.Common;
using System.IO;
using GALVAFEN.Model;
using System.Windows.Controls;

namespace GALVAFEN
{
    /// <summary>
    /// UserBoot.xaml 的交互逻辑
    /// </summary>
    public partial class UserBoot : Window
    {
        /// <summary>
        /// Whether the user owns the full tracking set. It defaults to true and is overwritten from
        /// the HaveVALREVIO radio button when leaving index 3. Later back buttons read it to choose
        /// between index 8 and index 16.
        /// </summary>
        public bool ValrevioOrNo = true;

        /// <summary>
        /// Driver download page for the driver row's link. It stays empty until JianCe finds a
        /// matching card whose driver is older than the listed version, and it keeps the last value
        /// it was given across later checks.
        /// </summary>
        string xiankaupdateurl = "";

        /// <summary>
        /// Animation shown on index 6. Button_Click creates it for every case except the wifi kind
        /// with VR_VALREVIOSonic, and the navigation below never reaches index 6 in that case.
        /// </summary>
        private GifImage gifImage;

        /// <summary>
        /// Animation for the final page at index 17. It is built only in Button_Click's non-wifi
        /// branch, for device types other than AndroidDevice and VR_VALREVIOSonic.
        /// </summary>
        private GifImage gifImage_psvr;

        /// <summary>
        /// Fits the window to the work area. When a connection kind is set, it binds the first
        /// page's texts to that kind's resource keys; the device-specific pages are filled later,
        /// in Button_Click.
        /// </summary>
        public UserBoot()
        {
            LogHelper.Loginfo.Info("UserBoot开始");
            InitializeComponent();
            // Clicking the close button does not pull keyboard focus away from the controls of the
            // current page.
            CloseBtn.Focusable = false;
            //将窗口的大小设置为屏幕的一部分
            var wa = SystemParameters.WorkArea;
            // Shrinks the window while keeping the 900:560 ratio. On a work area 800 pixels wide
            // the window becomes 800 by 800*560/900, about 497.8 pixels.
            if (Width > wa.Width)
            {
                Width = wa.Width;
                Height = wa.Width * 560 / 900;
            }
            // Runs after the width fix, so a window that was already narrowed can still be
            // shortened. On a work area 500 pixels high the height becomes 500 and the width
            // 500*900/560, about 803.6.
            if (Height > wa.Height)
            {
                Height = wa.Height;
                Width = wa.Height * 900 / 560;
            }
            // With no connection kind set, none of the first page's texts get a resource
            // reference, and the hiding done for the wifi kind is skipped.
            if (!string.IsNullOrEmpty(GlobalParameters.Instance.UserGuideWifiType))
            {
                // The wifi kind hides the three-step graphic, two text lines and both connector
                // pieces of the progress bar, and uses the _1 variants of the text keys.
                if (GlobalParameters.Instance.UserGuideWifiType == "wifi")
                {
                    this.ug2.SetResourceReference(TextBlock.TextProperty, "UserBoot0_2_1");
                    this.ug4.SetResourceReference(TextBlock.TextProperty, "UserBoot0_4_1");
                    this.ug5.SetResourceReference(TextBlock.TextProperty, "UserBoot0_5_1");
                    this.ug7.SetResourceReference(TextBlock.TextProperty, "UserBoot0_7_1");
                    this.ug7.Visibility = Visibility.Hidden;
                    this.ug4.Visibility = Visibility.Hidden;
                    this.threesetup.Visibility = Visibility.Hidden;
                    this.threesetup1.Visibility = Visibility.Hidden;
                    this.jindutiao1.Visibility = Visibility.Hidden;
                    this.jindutiao2.Visibility = Visibility.Hidden;
                    this.ugtb1.SetResourceReference(TextBlock.TextProperty, "UserBoot0_1_1");
                    // Chooses which of the two lines in index 11's tab12s1 panel is shown. The
                    // second line shows for level-3 type 701, or for 702 when the language is
                    // en_US; every other type shows the first.
                    if(Settings.Default.DeviceTypeLevel3 == 701 || (Settings.Default.DeviceTypeLevel3 == 702 && Settings.Default.Language == "en_US"))
                    {
                        this.vrMarchineLine1.Visibility = Visibility.Hidden;
                        this.vrMarchineLine2.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.vrMarchineLine1.Visibility = Visibility.Visible;
                        this.vrMarchineLine2.Visibility = Visibility.Hidden;
                    }                    
                }
                else
                {
                    // Any non-empty kind other than wifi uses the base text keys and keeps every
                    // first-page element visible.
                    this.ug2.SetResourceReference(TextBlock.TextProperty, "UserBoot0_2");
                    this.ug4.SetResourceReference(TextBlock.TextProperty, "UserBoot0_4");
                    this.ug5.SetResourceReference(TextBlock.TextProperty, "UserBoot0_5");
                    this.ug7.SetResourceReference(TextBlock.TextProperty, "UserBoot0_7");
                    this.ugtb1.SetResourceReference(TextBlock.TextProperty, "UserBoot0_1");
                }
            }
            LogHelper.Loginfo.Info("UserBoot结束");
        }




        //菜单拖动
        private void OnMouseMoveWindow(object sender, MouseEventArgs e)
        {
            // Dragging the title bar moves the borderless window. DragMove is called only while
            // the left button is down, because it requires a pressed primary button.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        //右上角最小化按钮点击事件处理
        private void OnMinSizeClicked(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized; // 设置窗口为最小化状态
        }

        /// <summary>
        /// Ends the guide by closing this window first and then showing TheApp.TheMainWindow. The
        /// finish buttons on the last pages call it.
        /// </summary>
        private void ShowWindow()
        {
            this.Close();
            TheApp.TheMainWindow?.Show();
        }
        //右上角关闭按钮点击事件处理
        private void OnCloseBtnClicked(object sender, RoutedEventArgs e)
        {
            // When there is no main window to return to, closing the guide shuts the whole
            // application down.
            if(TheApp.TheMainWindow != null)
            {
                ShowWindow();
            }
            else
            {
                Application.Current.Shutdown();
            }            
        }


        /// <summary>
        /// Runs once the window has a native handle, which the message hook needs. It then opens
        /// the first page with the progress bar hidden.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            EnableWndProc();
            this.tab.SelectedIndex = 0;
            SetPage(0);
        }

        private void EnableWndProc()
        {
            // FromVisual yields the window's HwndSource only after the native window exists, which
            // is why this runs from Loaded and not from the constructor. When it is null, no hook
            // is added.
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                // Get this window's handle
                IntPtr hwnd = source.Handle;
                source.AddHook(WndProc);
            }
        }

        /// <summary>
        /// Sees every message sent to this window; message 1025 brings up the main window through
        /// ShowMainWindow. Because handled is never set, WPF still processes every message as
        /// usual.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 1025) //用户自定义消息
            {
                TheApp.TheMainWindow.ShowMainWindow();
            }
            return hwnd;
        }


        /// <summary>
        /// Start button on the first page. It prepares all later pages for the current connection
        /// kind, device type and language, runs the environment checks, and opens the check page at
        /// index 2 with the first dot lit.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Paths of the two animations. Each stays empty when no animation applies, and an
            // empty title path keeps gifImage from being created below.
            string titleimg = "";
            string QuanJiaFuImg = "";
            // EndBtn on index 8 starts with the NextButton2 style and the UserBoot12_8 label.
            // Every branch switches it to NextButton1 with UserBoot10PC_3, except the wifi kind
            // with a device type other than VR_VALREVIOSonic.
            EndBtn.Style = (Style)FindResource("NextButton2");
            EndBtn.SetResourceReference(ContentProperty, "UserBoot12_8");            
            // Assets for zh_CN. Every other language takes the English branch below.
            if (Properties.Settings.Default.Language == "zh_CN")
            {
                if (GlobalParameters.Instance.UserGuideWifiType == "wifi")
                {
                    // Under wifi, AndroidDevice gets the cardboard animation and the phone
                    // picture. VR_VALREVIOSonic gets the phone picture and no animation, and any
                    // other type gets the pic-connect-st picture with the VR2 animation.
                    if (Settings.Default.DeviceCurrentType == DeviceType.AndroidDevice)
                    {
                        titleimg = AppDomain.CurrentDomain.BaseDirectory + "Assets/gif-cardboard-zh.gif";
                        this.tab10connect.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/PC18/pic-connect-phone-zh.png"));
                    }
                    else if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                    {
                        this.EndBtn.Style = (Style)FindResource("NextButton1");
                        this.EndBtn.SetResourceReference(ContentProperty, "UserBoot10PC_3");
                        this.tab10connect.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/PC18/pic-connect-phone-zh.png"));
                    }
                    else
                    {
                        this.tab10connect.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/PC18/pic-connect-st-zh.png"));
                        titleimg = AppDomain.CurrentDomain.BaseDirectory + "Assets/VR2.gif";
                    }
                }
                else
                {
                    // Outside wifi, AndroidDevice and VR_VALREVIOSonic share one headset animation.
                    // Any other type gets a headset animation plus the second animation that index
                    // 17 plays through gifImage_psvr.
                    if (Settings.Default.DeviceCurrentType == DeviceType.AndroidDevice || Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                    {
                        titleimg = AppDomain.CurrentDomain.BaseDirectory + "Assets/VR1.gif";
                    }
                    else
                    {
                        titleimg = AppDomain.CurrentDomain.BaseDirectory + "Assets/psvr-hmt-zh.gif";
                        QuanJiaFuImg = AppDomain.CurrentDomain.BaseDirectory + "Assets/psvr-pc-zh.gif";
                    }
                    this.EndBtn.Style = (Style)FindResource("NextButton1");
                    this.EndBtn.SetResourceReference(ContentProperty, "UserBoot10PC_3");
                }
                // The keyboard picture on index 16 and the hand picture on index 15 depend only on
                // the language.
                this.kebordimg.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/pic-keybord-c.png"));
                this.NOLOhand.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/pic-NOLOhand-c.png"));
            }
            else
            {
                // The same choices as the zh_CN branch, with the English assets.
                if (GlobalParameters.Instance.UserGuideWifiType == "wifi")
                {
                    if (Settings.Default.DeviceCurrentType == DeviceType.AndroidDevice)
                    {
                        titleimg = AppDomain.CurrentDomain.BaseDirectory + "Assets/gif-cardboard-en.gif";
                        this.tab10connect.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/PC18/pic-connect-phone-en.png"));
                    }
                    else if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                    {
                        this.EndBtn.Style = (Style)FindResource("NextButton1");
                        this.EndBtn.SetResourceReference(ContentProperty, "UserBoot10PC_3");
                        this.tab10connect.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/PC18/pic-connect-phone-en.png"));
                    }
                    else
                    {
                        titleimg = AppDomain.CurrentDomain.BaseDirectory + "Assets/VR4.gif";
                        this.tab10connect.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/PC18/pic-connect-st-en.png"));
                    }                    
                }
                else
                {
                    if (Settings.Default.DeviceCurrentType == DeviceType.AndroidDevice || Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                    {
                        titleimg = AppDomain.CurrentDomain.BaseDirectory + "Assets/VR3.gif";
                    }
                    else
                    {
                        titleimg = AppDomain.CurrentDomain.BaseDirectory + "Assets/psvr-hmt-en.gif";
                        QuanJiaFuImg = AppDomain.CurrentDomain.BaseDirectory + "Assets/psvr-pc-en.gif";
                    }
                    this.EndBtn.Style = (Style)FindResource("NextButton1");
                    this.EndBtn.SetResourceReference(ContentProperty, "UserBoot10PC_3");
                }
                this.kebordimg.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/pic-keybord-e.png"));
                this.NOLOhand.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/pic-NOLOhand-e.png"));
            }
            // The 350 by 200 animation goes into the gifbutton label on index 6. Only the
            // navigation handlers start and stop it.
            if (titleimg != "")
            {
                gifImage = new GifImage(titleimg);
                gifImage.Width = 350;
                gifImage.Height = 200;
                this.gifbutton.Content = gifImage;
            }          
            // A second pass over the same choices, this time for the middle pages: the titles on
            // index 6, the picture on index 8, the two panels on index 11, the HaveVALREVIO radio
            // style, the title on index 15, and the picture and text on index 4.
            if(GlobalParameters.Instance.UserGuideWifiType == "wifi")
            {
                if (Settings.Default.DeviceCurrentType == DeviceType.AndroidDevice)
                {
                    // Wifi AndroidDevice shows the alternate tip line and the android tip texts.
                    // It also turns on tab12s2, index 11's download-link panel, in place of
                    // tab12s1.
                    this.TAB7tip2.Visibility = Visibility.Hidden;
                    this.TAB7tip2_1.Visibility = Visibility.Visible;
                    this.ConnectToukuiTitle1.SetResourceReference(TextBlock.TextProperty, "androidTip7");

                    this.ConnectToukuiTitle2.SetResourceReference(TextBlock.TextProperty, "androidTip13");

                    this.ConnectToukuiTitle3.SetResourceReference(TextBlock.TextProperty, "androidTip14");
                    this.QUANJIAFU.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/pic-cardboard.png"));
                    this.tab12s2.Visibility = Visibility.Visible;
                    this.tab12s1.Visibility = Visibility.Hidden;
                    this.picconnect3.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/PC18/pic-connect-vrphone2.png"));
                    this.HaveVALREVIO.Style = (Style)FindResource("RadioThemeColor2");
                    this.Tab16title.SetResourceReference(TextBlock.TextProperty, "UserBootNew_3");
                    this.noloallimg.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/pic-valrevio-all.png"));
                    this.Cv1Air.SetResourceReference(TextBlock.TextProperty, "UserBoot4_1");

                    this.tab10txt2.SetResourceReference(TextBlock.TextProperty, "UserBoot10_1_04");

                }
                else if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIONormal)
                {
                    // Wifi VR_VALREVIONormal shows the standard tip, clears the third title and
                    // uses tab12s1, the panel with the key link.
                    this.TAB7tip2.Visibility = Visibility.Visible;
                    this.TAB7tip2_1.Visibility = Visibility.Hidden;
                    this.ConnectToukuiTitle1.SetResourceReference(TextBlock.TextProperty, "UserBoot6_2");

                    this.ConnectToukuiTitle2.SetResourceReference(TextBlock.TextProperty, "UserBoot6_4");

                    this.ConnectToukuiTitle3.Text = "";
                    this.QUANJIAFU.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/pic-quanjiafu.png"));
                    this.tab12s1.Visibility = Visibility.Visible;
                    this.tab12s2.Visibility = Visibility.Hidden;
                    this.picconnect3.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/PC18/pic-connect-vrst2.png"));
                    this.HaveVALREVIO.Style = (Style)FindResource("RadioThemeColor2");
                    this.Tab16title.SetResourceReference(TextBlock.TextProperty, "UserBootNew_3");
                    this.noloallimg.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/pic-valrevio-all.png"));
                    this.Cv1Air.SetResourceReference(TextBlock.TextProperty, "UserBoot4_1");
                    this.tab10txt2.SetResourceReference(TextBlock.TextProperty, "UserBoot10_1_02");
                }
                else
                {
                    // Every other wifi type, VR_VALREVIOSonic included, leaves the index 6 titles
                    // and the index 11 panels untouched. It fills the images for index 22 to 24
                    // instead, pages that the navigation below reaches only for VR_VALREVIOSonic
                    // under wifi.
                    this.tab10txt2.SetResourceReference(TextBlock.TextProperty, "UserBoot10_1_04");
                    if (Properties.Settings.Default.Language == "zh_CN")
                    {
                        this.installnh.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/PC17/pic-installnh-zh.png"));
                        this.usbpopup.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/PC17/pic-usbpopup-zh.png"));
                        this.hwcontroller.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/PC17/pic-disconnect-hwcontroller-zh.png"));
                    }
                    else
                    {
                        this.installnh.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/PC17/pic-installnh-en.png"));
                        this.usbpopup.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/PC17/pic-usbpopup-en.png"));
                        this.hwcontroller.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/PC17/pic-disconnect-hwcontroller-en.png"));
                    }
                    this.HaveVALREVIO.Style = (Style)FindResource("RadioThemeColor22");
                    this.Tab16title.SetResourceReference(TextBlock.TextProperty, "UserBootNew_3_1");
                    this.noloallimg.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/PC1.16-191112/pic-valrevio-all-air.png"));
                    this.Cv1Air.SetResourceReference(TextBlock.TextProperty, "UserBoot4_2");
                    this.QUANJIAFU.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/PC1.16-191112/pic-vrlass-valrevio.png"));

                }
            }
            else
            {
                // Outside wifi, index 6 always shows the standard tip with an empty third title;
                // only the titles, pictures and styles differ by device type.
                this.TAB7tip2.Visibility = Visibility.Visible;
                this.TAB7tip2_1.Visibility = Visibility.Hidden;
                this.ConnectToukuiTitle3.Text = "";
                if (Settings.Default.DeviceCurrentType == DeviceType.AndroidDevice)
                {
                    this.QUANJIAFU.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/pic-quanjiafu1.png"));
                    this.ConnectToukuiTitle2.SetResourceReference(TextBlock.TextProperty, "UserBoot6_4_1VR2");
                    this.ConnectToukuiTitle1.SetResourceReference(TextBlock.TextProperty, "UserBoot6_2_1VR2");
                    this.HaveVALREVIO.Style = (Style)FindResource("RadioThemeColor2");
                    this.Tab16title.SetResourceReference(TextBlock.TextProperty, "UserBootNew_3");
                    this.noloallimg.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/pic-valrevio-all.png"));
                    this.Cv1Air.SetResourceReference(TextBlock.TextProperty, "UserBoot4_1");
                }
                else if(Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                {
                    this.QUANJIAFU.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/PC1.16-191112/pic-vrlass-valrevio.png"));
                    this.ConnectToukuiTitle2.SetResourceReference(TextBlock.TextProperty, "UserBoot6_4_1GLASS");
                    this.ConnectToukuiTitle1.SetResourceReference(TextBlock.TextProperty, "UserBoot6_2_1GLASS");
                    this.HaveVALREVIO.Style = (Style)FindResource("RadioThemeColor22");
                    this.Tab16title.SetResourceReference(TextBlock.TextProperty, "UserBootNew_3_1");
                    this.noloallimg.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/PC1.16-191112/pic-valrevio-all-air.png"));
                    this.Cv1Air.SetResourceReference(TextBlock.TextProperty, "UserBoot4_2");
                }
                else
                {
                    // The only place gifImage_psvr is created. It uses the second animation path
                    // chosen above, which is set only for this same device case.
                    gifImage_psvr = new GifImage(QuanJiaFuImg);
                    gifImage_psvr.Width = 350;
                    gifImage_psvr.Height = 200;
                    this.gifbutton_psvr.Content = gifImage_psvr;
                    this.ConnectToukuiTitle2.SetResourceReference(TextBlock.TextProperty, "PSVRtip");
                    this.ConnectToukuiTitle1.SetResourceReference(TextBlock.TextProperty, "UserBoot6_2_1PSVR");
                    this.QUANJIAFU.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/pic-quanjiafu-PSVR.png"));
                    this.HaveVALREVIO.Style = (Style)FindResource("RadioThemeColor2");
                    this.Tab16title.SetResourceReference(TextBlock.TextProperty, "UserBootNew_3");
                    this.noloallimg.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/pic-valrevio-all.png"));
                    this.Cv1Air.SetResourceReference(TextBlock.TextProperty, "UserBoot4_1");
                }
            }
            // A failing check is logged, and the check page still opens with whatever JianCe had
            // filled in so far.
            try
            {
                JianCe();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("JianCe", ex);
            }
            // Index 2 is the check page, TAB3.
            tab.SelectedIndex = 2;
            this.SetPage(1);
        }
        /// <summary>
        /// Marks progress in the footer. All three dots are reset to the base color; then num 1, 2
        /// or 3 paints the matching dot in the highlight color and 0 hides the whole bar. Any other
        /// value leaves every dot in the base color, so SetPage(2) after SetPage(1) leaves only the
        /// second dot highlighted.
        /// </summary>
        public void SetPage(int num)
        {
            this.probar1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212328"));
            this.probar2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212328"));
            this.probar3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212328"));
            this.probar.Visibility = Visibility.Visible;
            if (num == 0)
            {
                this.probar.Visibility = Visibility.Hidden;
            }
            else if (num == 1)
            {
                this.probar1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF6600"));
            }
            else if (num == 2)
            {
                this.probar2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF6600"));
            }
            else if (num == 3)
            {
                this.probar3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF6600"));
            }
        }
        /// <summary>
        /// Runs every environment check, filling the fail grid with one pass or fail marker per row
        /// and also filling the success grid. Any failed check clears success, and the result
        /// decides which grid shows and whether index2next means retry or next. It can run again
        /// from index2next, so it starts by hiding every marker and every download link.
        /// </summary>
        private void JianCe()
        {
            // Becomes true only when the most recently examined "nvidia" or "radeon" card was a
            // "radeon" one. The Windows 7 check below reads it.
            bool IsNvida_Amd_Gpu = false;

            LogHelper.Loginfo.Info("引导开始检测");
            Title1.Text = Application.Current.Resources["UserBoot2_1"] as string;

            this.refBtn_Copy2.Visibility = Visibility.Hidden;
            this.refBtn_Copy.Visibility = Visibility.Hidden;
            this.refBtn_Copy1.Visibility = Visibility.Hidden;

            // Each row has a pass marker sN (a Path) and a fail marker sNN (a Grid). Row 1 is the
            // system, 2 the card, 3 the driver, 4 the display, 5 Steam and 6 SteamVR. All markers
            // start hidden, and each check reveals one of its pair.
            s1.Visibility = Visibility.Hidden;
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
            // success stays true only if no check below fails. The x8 label then gets one of three
            // requirement strings: one for wifi, one for AndroidDevice or VR_VALREVIOSonic, and one
            // for the rest.
            bool success = true;
            //列出显卡的要求
            this.x8.Content = GlobalParameters.Instance.UserGuideWifiType == "wifi" ? "NVIDIA GTX1050 & AMD RX560" :
                Settings.Default.DeviceCurrentType == DeviceType.AndroidDevice || Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic ? "NVIDIA GeForce GTX1060" : "NVIDIA GeForce GTX1050";


            //显示卡驱动
            string gpuname = "";
            // Keep the name and formatted driver version of the last "nvidia" or "radeon" card
            // seen. They are displayed when no entry of the supported list decides the result.
            string supportedVerion = "";



            // When the supported-card list is null, the card and driver checks are skipped and
            // both rows show as failed.
            RootGraphicsCards rootGraphicsCards = CommonHelper.GetRootGraphicsCards(false);
            // A value of 2 can still be raised to 1 by a later card or list entry, because only 1
            // ends the loops.
            int iGpuVersion/*0:不能检测 1:检测成功且显卡驱动支持 2:检测成功且显卡驱动不支持并跳转官方网站*/ = 0;

            if (rootGraphicsCards != null)
            {
                try
                {
                    // Cards are examined in the order they are returned. The labels are
                    // overwritten for each card, so afterwards they show the card that ended the
                    // loop, or the last card; result 2 then puts back the last NVIDIA or Radeon card.
                    List<XianKaInfo> GPUlist = CommonHelper.GetManagementObject();
                    foreach (var item in GPUlist)
                    {
                        // Name and description are lowercased and joined, so a list entry can
                        // match a substring anywhere in either.
                        string name = item.Name.ToLower();
                        string desc = item.Description.ToLower();
                        string driverVersion = item.DriverVersion;
                        string gpuStr = (name + desc).ToLower();
                        this.XIANKA.Text = item.Name;
                        this.QUDONG.Text = driverVersion;
                        LogHelper.Loginfo.Info("本机显卡" + gpuStr);
                        // The equipment type expected in the list: one label for the wifi kind,
                        // another for AndroidDevice or VR_VALREVIOSonic, and "PSVR" for every other
                        // device type.
                        string equipmenttype = GlobalParameters.Instance.UserGuideWifiType == "wifi" ? "VR一体机" :
                        Settings.Default.DeviceCurrentType == DeviceType.AndroidDevice || Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic ? "VR头显" : "PSVR";
                        if (gpuStr.Contains("nvidia") || gpuStr.Contains("radeon"))
                        {
                            gpuname = item.Name;
                            supportedVerion = item.DriverVersion;
                            if (gpuStr.Contains("nvidia"))
                            {
                                //获取显卡版本并格式化 例如：251.11 format：251.11 eg：419.191.0 format: 419.91
                                string[] matchStr = Regex.Match(driverVersion, @"\d{1,5}.\d{1,5}$").Value.Split('.');

                                // Keeps the last digit of the first matched field, then the first
                                // two digits of the second field, a dot and the rest. For
                                // 27.21.14.5671 the match is 14.5671 and the result 456.71. A
                                // second field shorter than two digits, or no match at all, throws
                                // into the catch below.
                                supportedVerion = matchStr[0].Substring(matchStr[0].Length - 1, 1) + matchStr[1].Substring(0, 2) + "." +  matchStr[1].Substring(2);
                                IsNvida_Amd_Gpu = false;
                                LogHelper.Loginfo.Info("本机显卡是nvidia版本号" + supportedVerion);
                            }
                            else
                            {
                                //显卡为amd显卡
                                IsNvida_Amd_Gpu = true;
                                LogHelper.Loginfo.Info("本机显卡是amd版本号" + supportedVerion);
                            }
                        }
                        // An entry matches when its equipment type equals the one above, ignoring
                        // case, and the card string contains its number, its type and its brand.
                        // An "amd" brand is looked up as "radeon" and any other brand as "nvidia".
                        for (int i = 0; i < rootGraphicsCards.pchGraphicsCardsInfo.Count; i++)
                        {
                            string graphicscardbrand = rootGraphicsCards.pchGraphicsCardsInfo[i].graphicscardbrand.ToLower() == "amd" ? "radeon" : "nvidia";
                            if (rootGraphicsCards.pchGraphicsCardsInfo[i].equipmenttype.ToLower() == equipmenttype.ToLower() &&
                                gpuStr.Contains(rootGraphicsCards.pchGraphicsCardsInfo[i].graphicscardnumber.ToLower()) &&
                                gpuStr.Contains(rootGraphicsCards.pchGraphicsCardsInfo[i].graphicscardtype.ToLower()) &&
                                gpuStr.Contains(graphicscardbrand))
                            {
                                LogHelper.Loginfo.Info("找到了匹配的支持显卡信息！");
                                // An entry with an empty driver version accepts any driver.
                                if (rootGraphicsCards.pchGraphicsCardsInfo[i].driveversion == "")
                                {
                                    iGpuVersion = 1;
                                    break;
                                }
                                else
                                {
                                    //进行查询是否为最新版本
                                    string nativeVersion = "";
                                    string serverVersion = "";
                                    if (graphicscardbrand == "nvidia")
                                    {
                                        //获取显卡版本并格式化 例如：251.11 format：251.11 eg：419.191.0 format: 419.91
                                        string[] matchStr = Regex.Match(driverVersion, @"\d{1,5}.\d{1,5}$").Value.Split('.');

                                        // Same "nvidia" formatting as above, and the result is
                                        // shown in the driver row. Other drivers are compared in
                                        // the form they are reported.
                                        nativeVersion = matchStr[0].Substring(matchStr[0].Length - 1, 1) + matchStr[1].Substring(0, 2) + "." + matchStr[1].Substring(2);
                                        serverVersion = rootGraphicsCards.pchGraphicsCardsInfo[i].driveversion;
                                        QUDONG.Text = nativeVersion;
                                    }
                                    else
                                    {
                                        nativeVersion = driverVersion;
                                        serverVersion = rootGraphicsCards.pchGraphicsCardsInfo[i].driveversion;
                                    }
                                    // System.Version needs two to four numeric parts. A local or
                                    // listed version in any other form throws into the catch
                                    // below, and iGpuVersion keeps its value so far.
                                    Version version = new Version(nativeVersion);
                                    Version server = new Version(serverVersion);
                                    this.s2.Visibility = Visibility.Visible;
                                    LogHelper.Loginfo.Info("本机版本号" + version + "服务端版本号" + server);
                                    // Compares part by part. A local 456.71 against a listed
                                    // 441.41 passes; 431.60 fails and points the download link at
                                    // the page chosen by whether the card string contains
                                    // "nvidia".
                                    if (version >= server)
                                    {
                                        iGpuVersion = 1;
                                        break;
                                    }
                                    else
                                    {
                                        iGpuVersion = 2;
                                        if (gpuStr.Contains("nvidia"))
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
                        // Only a supported driver stops the search; a card with an outdated driver
                        // lets the next card be tried.
                        if (iGpuVersion == 1)
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading or formatting keeps iGpuVersion at its value so
                    // far and falls through to the switch.
                    LogHelper.WriteLog("获取显卡信息出现问题WMI", ex);
                }
            }
            else
            {
                iGpuVersion = 0;
            }
            // Case 0 fails both the card and driver rows, showing the last "nvidia" or "radeon"
            // card if one was seen and otherwise the CannotTest text. Case 1 passes both rows.
            // Case 2 passes the card row, fails the driver row and shows the driver download link.
            switch (iGpuVersion)
            {
                case 0:
                    if (gpuname != "")
                    {
                        this.XIANKA.Text = gpuname;
                        this.QUDONG.Text = supportedVerion;
                    }
                    else
                    {
                        this.XIANKA.Text = Application.Current.Resources["CannotTest"] as string;
                        this.QUDONG.Text = Application.Current.Resources["CannotTest"] as string;
                    }
                    this.s33.Visibility = Visibility.Visible;
                    this.s22.Visibility = Visibility.Visible;
                    this.s2.Visibility = Visibility.Hidden;
                    this.s3.Visibility = Visibility.Hidden;
                    success = false;
                    break;
                case 1:
                    this.s2.Visibility = Visibility.Visible;
                    this.s3.Visibility = Visibility.Visible;
                    this.s22.Visibility = Visibility.Hidden;
                    this.s33.Visibility = Visibility.Hidden;
                    break;
                case 2:
                    // Later adapters overwrote the labels, so the outdated card is shown again.
                    this.XIANKA.Text = gpuname;
                    this.QUDONG.Text = supportedVerion;
                    this.s2.Visibility = Visibility.Visible;
                    this.s3.Visibility = Visibility.Hidden;
                    this.s22.Visibility = Visibility.Hidden;
                    this.s33.Visibility = Visibility.Visible;
                    this.refBtn_Copy2.Visibility = Visibility.Visible;
                    success = false;
                    break;
            }

            // The display check runs on desktops only. It needs a card name that is neither empty
            // nor the CannotTest text, and asks bAdapterHasOutPut whether that adapter has an
            // output.
            if (CommonHelper.IsDeskTop())
            {
                if (this.XIANKA.Text != Application.Current.Resources["CannotTest"] as string && this.XIANKA.Text != "")
                {
                    if (OBTAVEX.ValrevioDevice.bAdapterHasOutPut(this.XIANKA.Text))
                    {
                        this.ConnectXsq1.Text = Application.Current.Resources["ubxianshiqi2"] as string;
                        this.s6.Visibility = Visibility.Visible;
                        this.s66.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        this.s66.Visibility = Visibility.Visible;
                        this.s6.Visibility = Visibility.Hidden;
                        this.ConnectXsq1.Text = Application.Current.Resources["ubxianshiqi2_1"] as string;
                        success = false;

                    }
                }
                else
                {
                    this.s66.Visibility = Visibility.Visible;
                    this.s6.Visibility = Visibility.Hidden;
                    this.ConnectXsq1.Text = Application.Current.Resources["ubxianshiqi3"] as string;
                    success = false;
                }
            }
            else
            {
                // Off desktops, the fail grid's display row collapses to zero height, the success
                // grid's display items are hidden, and this check cannot fail.
                this.gridfail.RowDefinitions[4].Height = new GridLength(0, GridUnitType.Pixel);
                this.XsqConnect1.Visibility = Visibility.Hidden;
                this.XsqConnect2.Visibility = Visibility.Hidden;
                this.XsqConnect3.Visibility = Visibility.Hidden;
            }




            // Reads the Windows caption through WMI. FirstOrDefault gives null when the query
            // returns no rows.
            object name1;
            using (var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
            using (var collection = searcher.Get())
            {
                name1 = collection.Cast<ManagementObject>()
                    .Select(x => x.GetPropertyValue("Caption"))
                    .FirstOrDefault();
            }

            if (name1 != null)
            {
                // Captions are lowercased and stripped of spaces before matching, so "Windows 10"
                // becomes windows10. An edition not matched here fails the row and is shown by its
                // raw caption.
                if (name1.ToString().ToLower().Replace(" ", "").Contains("windows10"))
                {
                    this.Sys.Text = "Windows10";
                    this.x7.Content = "Windows10";
                    s1.Visibility = Visibility.Visible;

                }
                else if (name1.ToString().ToLower().Replace(" ", "").Contains("windows7"))
                {
                    // On Windows 7, a "radeon" card fails the row and shows Windows10 as the
                    // requirement. Every other case passes, with Windows7 as the requirement.
                    if (IsNvida_Amd_Gpu)
                    {
                        s11.Visibility = Visibility.Visible;
                        success = false;
                        this.x7.Content = "Windows10";
                    }
                    else
                    {
                        s1.Visibility = Visibility.Visible;
                        this.x7.Content = "Windows7";
                    }

                    this.Sys.Text = "Windows7";

                }
                else if (name1.ToString().ToLower().Replace(" ", "").Contains("windows11"))
                {
                    this.Sys.Text = "Windows11";
                    this.x7.Content = "Windows11";
                    s1.Visibility = Visibility.Visible;
                }
                else
                {
                    success = false;
                    this.Sys.Text = name1.ToString();
                    s11.Visibility = Visibility.Visible;
                }

            }
            else { this.Sys.Text = Application.Current.Resources["UserBoot2_13"] as string; success = false; s11.Visibility = Visibility.Visible; }


            //Steam安装路径     
            RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Steam\\Shell\\Open\\Command", false);
            // Steam is located through the default value of the open command of its URL handler
            // under HKEY_CLASSES_ROOT. SteamPath keeps the extracted path for the SteamVR
            // fallback, and stays empty when the key or its value is missing.
            String SteamPath = "";
            if (key == null)
            {
                this.Steam.Text = "";
                success = false;
                this.s44.Visibility = Visibility.Visible;
                this.refBtn_Copy.Visibility = Visibility.Visible;
            }
            else
            {
                try
                {
                    string openCommand = (string)key.GetValue("");
                    if (String.IsNullOrEmpty(openCommand))
                    {
                        this.Steam.Text = "";
                        success = false;
                        this.s44.Visibility = Visibility.Visible;
                        this.refBtn_Copy.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        String steamExePath = "";
                        // The command is split on double quotes, and the first piece containing
                        // exe is taken as the path. For "C:\Steam\steam.exe" -- "%1" the pieces
                        // are an empty string, C:\Steam\steam.exe, -- and %1, so the second piece
                        // is chosen.
                        String[] pieces = openCommand.Split('"');


                        for (int z = 0; z < pieces.Length; z++)
                        {
                            if (pieces[z].Contains("exe"))
                            {
                                steamExePath = pieces[z];
                                break;
                            }
                        }
                        SteamPath = steamExePath;
                        // Steam passes only when the extracted file exists on disk; otherwise the
                        // Steam download link is shown.
                        if (File.Exists(steamExePath))
                        {
                            this.Steam.Text = Application.Current.Resources["UserBoot2_14"] as string;
                            s4.Visibility = Visibility.Visible;
                            this.refBtn_Copy.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            this.Steam.Text = "";
                            success = false;
                            this.s44.Visibility = Visibility.Visible;
                            this.refBtn_Copy.Visibility = Visibility.Visible;
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.Steam.Text = "";
                    success = false;
                    this.s44.Visibility = Visibility.Visible;
                    this.refBtn_Copy.Visibility = Visibility.Visible;
                    LogHelper.WriteLog("JianCe1", ex);
                }

            }

            key?.Close();
            //SteamVR安装路径
            RegistryKey key1 = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("vrmonitor\\Shell\\Open\\Command", false);
            // Without the vrmonitor handler, SteamVR is looked for at its default place inside the
            // Steam folder. With no Steam path, the row fails at once.
            if (key1 == null)
            {
                if (SteamPath != "")
                {
                    // Drops the executable name, spelled Steam.exe or steam.exe, and appends the
                    // monitor path. C:\Steam\steam.exe becomes
                    // C:\Steam\steamapps\common\SteamVR\bin\win64\vrmonitor.exe.
                    string path = SteamPath.Replace(@"\Steam.exe", "").Replace(@"Steam.exe", "").Replace(@"\steam.exe", "").Replace(@"steam.exe", "") + @"\steamapps\common\SteamVR\bin\win64\vrmonitor.exe";
                    if (File.Exists(path))
                    {
                        refBtn_Copy1.Visibility = Visibility.Hidden;
                        SteamVR.Text = Application.Current.Resources["UserBoot2_14"] as string;
                        s5.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        refBtn_Copy1.Visibility = Visibility.Visible;
                        SteamVR.Text = "";
                        success = false;
                        s55.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    refBtn_Copy1.Visibility = Visibility.Visible;
                    SteamVR.Text = "";
                    success = false;
                    s55.Visibility = Visibility.Visible;
                }
                
            }
            else
            {
                try
                {
                    string openCommand = (string)key1.GetValue("");

                    if (String.IsNullOrEmpty(openCommand))
                    {
                        refBtn_Copy1.Visibility = Visibility.Visible;
                        SteamVR.Text = "";
                        success = false;
                        s55.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Group 1 is everything before bin in a quoted command ending in
                        // vrmonitor.exe "%1"; "D:\SteamVR\bin\win32\vrmonitor.exe" "%1" gives
                        // D:\SteamVR\, and bin\win64\vrpathreg.exe is then looked for under it.
                        // With no match, group 1 is empty and the relative path
                        // bin\win64\vrpathreg.exe is tested.
                        string pattern = @"^""(.+)bin\\([^\\]+)\\vrmonitor.exe"" ""%1""$";
                        var filePath = Regex.Match(openCommand, pattern).Groups[1].Value + @"bin\win64\vrpathreg.exe";
                        if (File.Exists(filePath))
                        {
                            refBtn_Copy1.Visibility = Visibility.Hidden;
                            SteamVR.Text = Application.Current.Resources["UserBoot2_14"] as string;
                            s5.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            refBtn_Copy1.Visibility = Visibility.Visible;
                            SteamVR.Text = "";
                            success = false;
                            s55.Visibility = Visibility.Visible;
                        }
                    }
                }
                catch (Exception ex)
                {
                    refBtn_Copy1.Visibility = Visibility.Visible;
                    SteamVR.Text = "";
                    success = false;
                    s55.Visibility = Visibility.Visible;
                    LogHelper.WriteLog("JianCe2", ex);

                }
            }           
            key1?.Close();
            // On any failure, index2next is relabelled UserBoot2_9 and the fail grid shows.
            // index2next_Click compares against that label to decide between retrying and moving
            // on.
            if (!success)
            {
                this.index2next.Content = Application.Current.Resources["UserBoot2_9"] as string;
                Title1.Text = Application.Current.Resources["UserBoot2_1"] as string;
                gridsuccess.Visibility = Visibility.Collapsed;
                gridfail.Visibility = Visibility.Visible;
            }
            else
            {
                // On success, the detected values are copied into the success grid and index2next
                // becomes the next button.
                this.Sys1.Text = this.Sys.Text;
                this.XIANKA1.Text = this.XIANKA.Text;

                this.QUDONG1.Text = this.QUDONG.Text;
                this.Steam1.Text = this.Steam.Text;
                this.SteamVR1.Text = this.SteamVR.Text;

                this.index2next.Content = Application.Current.Resources["UserBoot10PC_3"] as string;
                this.index2next.IsEnabled = true;
                Title1.Text = Application.Current.Resources["UserBoot2_17"] as string;
                gridsuccess.Visibility = Visibility.Visible;
                gridfail.Visibility = Visibility.Collapsed;
            }
        }

        //环境成功界面
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // Returns from the check page to the start page and hides the progress bar.
            this.tab.SelectedIndex = 0;
            this.SetPage(0);
        }
        //配置环境失败后进行重新配置
        private void index2next_Click(object sender, RoutedEventArgs e)
        {
            // The button's label works as its state. While it reads UserBoot2_9 the checks run
            // again; any other label moves on, to index 9 for the wifi kind or to index 3 with the
            // second dot lit.
            if(index2next.Content.ToString() == Application.Current.Resources["UserBoot2_9"] as string)
            {
                JianCe();
            }
            else
            {
                if(GlobalParameters.Instance.UserGuideWifiType == "wifi")
                {
                    this.tab.SelectedIndex = 9;
                }
                else
                {
                    this.tab.SelectedIndex = 3;
                    this.SetPage(2);
                }
            }
        }

        private void refBtn_Copy1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the SteamVR dialog modally; the guide waits until it closes.
            SteamVr steamVrDialog = new SteamVr();
            steamVrDialog.ShowDialog();
        }


        //VR头盔引导完成
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            // From index 3, wifi VR_VALREVIOSonic returns to index 22, other wifi types to index
            // 11, and the other kind to the check page at index 2. Every path ends with the first
            // dot lit.
            if (GlobalParameters.Instance.UserGuideWifiType == "wifi")
            {
                if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                {
                    this.tab.SelectedIndex = 22;
                    this.SetPage(1);
                }
                else
                {
                    this.tab.SelectedIndex = 11;
                }
                
            }
            else
            {
                this.tab.SelectedIndex = 2;
            }
            this.SetPage(1);
        }
        //下一步进行全轨道定位引导
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            // Owning the set leads to index 15. Otherwise the guide goes to index 16, where under
            // wifi NextOrWanCheng gets the finish style and the UserBoot12_8 label, since that
            // button closes the guide under wifi.
            this.ValrevioOrNo = HaveVALREVIO.IsChecked.Value;

            if (ValrevioOrNo)
            {
                this.tab.SelectedIndex = 15;
            }
            else
            {
                if (GlobalParameters.Instance.UserGuideWifiType == "wifi")
                {
                    this.NextOrWanCheng.Style = (Style)FindResource("NextButton2");
                    NextOrWanCheng.SetResourceReference(ContentProperty, "UserBoot12_8");
                }
                this.tab.SelectedIndex = 16;
            }
        }




        //选择是否有全轨道后进行回退
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            // Returns from index 4 to index 15.
            this.tab.SelectedIndex = 15;
        }
        //全轨道配置完成进入链接一体机引导
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            // Moving on from index 4, the wifi kind goes to index 5 for VR_VALREVIONormal or
            // VR_VALREVIOSonic, and straight to index 6 with its animation running for other types.
            // The other kind always goes to index 5.
            if (GlobalParameters.Instance.UserGuideWifiType == "wifi")
            {
                if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIONormal || Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic )
                {
                    this.tab.SelectedIndex = 5;
                }
                else
                {
                    this.tab.SelectedIndex = 6;
                    gifImage.StartAnimate();
                }
                
            }
            else
            {
                this.tab.SelectedIndex = 5;
            }

        }
        //跳过全轨道引导
        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            //全轨道配置完成进入链接一体机引导
            if (GlobalParameters.Instance.UserGuideWifiType == "wifi")
            {
                // From index 5, the guide returns to index 4, except for wifi types other than
                // VR_VALREVIONormal and VR_VALREVIOSonic, which go to index 6 and start its
                // animation.
                if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIONormal || Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                {
                    this.tab.SelectedIndex = 4;
                }
                else
                {
                    this.tab.SelectedIndex = 6;
                    gifImage.StartAnimate();
                }
            }
            else
            {
                this.tab.SelectedIndex = 4;
            }
        }


        //进入链接一体机引导/头显
        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            // Moving on from index 5, wifi VR_VALREVIONormal goes to index 6 and starts the
            // animation, wifi VR_VALREVIOSonic goes to index 23, and other wifi types go to index
            // 7. The other kind goes to index 20 for VR_VALREVIOSonic and to index 6 with the
            // animation otherwise.
            if (GlobalParameters.Instance.UserGuideWifiType == "wifi")
            {
                if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIONormal)
                {
                    this.tab.SelectedIndex = 6;
                    gifImage.StartAnimate();
                }
                else if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                {
                    this.tab.SelectedIndex = 23;
                }
                else
                {
                    this.tab.SelectedIndex = 7;
                }
            }
            else
            {
                if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                {
                    this.tab.SelectedIndex = 20;
                }
                else
                {
                    this.tab.SelectedIndex = 6;
                    gifImage.StartAnimate();
                }
            }
        }
        /// <summary>
        /// From index 6, wifi VR_VALREVIONormal and the other kind return to index 5, and other wifi
        /// types to index 4. The animation stops whichever page follows, since only index 6 shows
        /// it.
        /// </summary>
        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            if (GlobalParameters.Instance.UserGuideWifiType == "wifi")
            {
                if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIONormal)
                {
                    this.tab.SelectedIndex = 5;
                }
                else
                {
                    this.tab.SelectedIndex = 4;
                }
            }
            else
            {
                this.tab.SelectedIndex = 5;
            }
            gifImage.StopAnimate();
        }
        //跳过链接一体机引导/头显
        private void Button_Click_11(object sender, RoutedEventArgs e)
        {
            // Moving on from index 6, wifi VR_VALREVIONormal and the other kind go to index 7,
            // while other wifi types go to index 5.
            if (GlobalParameters.Instance.UserGuideWifiType == "wifi")
            {

                if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIONormal)
                {
                    this.tab.SelectedIndex = 7;
                }
                else
                {
                    this.tab.SelectedIndex = 5;
                }
            }
            else
            {
                this.tab.SelectedIndex = 7;
            }
            gifImage.StopAnimate();

        }

        //VR大镜，VR一体机二
        private void Button_Click_12(object sender, RoutedEventArgs e)
        {
            // From index 7, wifi VR_VALREVIONormal returns to index 6 and restarts its animation,
            // wifi VR_VALREVIOSonic goes to index 25, and other wifi types to index 5. Outside
            // wifi, VR_VALREVIOSonic returns to index 5 and other types to index 6 with the
            // animation.
            if(GlobalParameters.Instance.UserGuideWifiType == "wifi")
            {
                if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIONormal)
                {
                    this.tab.SelectedIndex = 6;
                    gifImage.StartAnimate();
                }
                else if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                {
                    this.tab.SelectedIndex = 25;
                }
                else
                {
                    this.tab.SelectedIndex = 5;
                }
            }
            else
            {
                if(Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                {
                    this.tab.SelectedIndex = 5;
                }
                else
                {
                    this.tab.SelectedIndex = 6;
                    gifImage.StartAnimate();
                }
            }
            

        }


        private void Button_Click_13(object sender, RoutedEventArgs e)
        {
            // Moves from index 7 on to index 8.
            this.tab.SelectedIndex = 8;
        }

        private void Button_Click_14(object sender, RoutedEventArgs e)
        {
            // Returns from index 8 to index 7.
            this.tab.SelectedIndex = 7;
        }

        //引导完成点击事件
        private void Button_Click_15(object sender, RoutedEventArgs e)
        {
            // Under wifi, VR_VALREVIOSonic continues to index 26 and other types close the guide.
            // Outside wifi the third dot is lit: AndroidDevice goes to index 19, VR_VALREVIOSonic
            // to index 21, and every other type to index 17 with gifImage_psvr started.
            if(GlobalParameters.Instance.UserGuideWifiType == "wifi")
            {
                if(Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                {
                    this.tab.SelectedIndex = 26;
                }
                else
                {
                    this.ShowWindow();
                }
                
            }
            else
            {
                if (Settings.Default.DeviceCurrentType == DeviceType.AndroidDevice)
                {
                    SetPage(3);
                    //完成vr2引导
                    this.tab.SelectedIndex = 19;                    
                }
                else if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                {
                    SetPage(3);
                    //vr头盔完成引导
                    this.tab.SelectedIndex = 21;
                }
                else
                {
                    SetPage(3);
                    //完成psvr引导
                    this.tab.SelectedIndex = 17;
                    gifImage_psvr.StartAnimate();
                }
            }
            

        }
        private void Button_Click_16(object sender, RoutedEventArgs e)
        {
            // Shared by index 9 and index 19. The wifi kind returns to the check page at index 2
            // without changing the dots; the other kind returns to index 8 or 16 depending on
            // ValrevioOrNo, with the second dot lit.
            if (GlobalParameters.Instance.UserGuideWifiType == "wifi")
            {
                this.tab.SelectedIndex = 2;
            }
            else
            {
                if (ValrevioOrNo)
                {
                    this.tab.SelectedIndex = 8;
                }
                else
                {
                    this.tab.SelectedIndex = 16;
                }
                this.SetPage(2);
            }

        }

        private void Button_Click_17(object sender, RoutedEventArgs e)
        {
            // Shared by index 9 and index 19. Under wifi, VR_VALREVIOSonic goes to index 22 with
            // the first dot lit and other types go to index 11; the other kind finishes the guide.
            if (GlobalParameters.Instance.UserGuideWifiType == "wifi")
            {
                if(Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                {
                    this.tab.SelectedIndex = 22;
                    this.SetPage(1);
                }
                else
                {
                    this.tab.SelectedIndex = 11;
                }
                
            }
            else
            {
                this.ShowWindow();
            }
        }


        private void Button_Click_20(object sender, RoutedEventArgs e)
        {
            // Returns from index 11 to index 9.
            this.tab.SelectedIndex = 9;
        }

        private void Button_Click_21(object sender, RoutedEventArgs e)
        {
            // Moves from index 11 to the radio choice page at index 3, with the second dot lit.
            this.tab.SelectedIndex = 3;
            this.SetPage(2);
        }

        //显卡下载
        private void refBtn_Copy2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the driver page only after JianCe has chosen one.
            if (xiankaupdateurl != "") { TheApp.ProcessStart(xiankaupdateurl); }
        }
        //下载Steam
        private void refBtn_Copy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TheApp.ProcessStart("https://store.steampowered.com/about/");
        }

        //获得Oculuskey
        private void GetOclusKey_Click(object sender, RoutedEventArgs e)
        {
            TheApp.GetOcluskey();
        }



        //PC引导返回
        private void Button_Click_30(object sender, RoutedEventArgs e)
        {
            // Returns from index 15 to the radio choice page at index 3; the handler below does
            // the same from index 16.
            this.tab.SelectedIndex = 3;
        }
        //PC引导下一步
        private void Button_Click_31(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 3;
        }
        //PC引导完成
        private void Button_Click_32(object sender, RoutedEventArgs e)
        {
            // Moves from index 15 on to index 4.
            this.tab.SelectedIndex = 4;
        }

        private void Button_Click_33(object sender, RoutedEventArgs e)
        {
            // Under wifi, this finishes the guide. Otherwise the device type picks the final page:
            // index 19 for AndroidDevice, 21 for VR_VALREVIOSonic, and 17 with gifImage_psvr
            // started for VR_VALREVIONormal. Any other type stays on index 16, and the third dot is
            // lit in every non-finishing case.
            if (GlobalParameters.Instance.UserGuideWifiType == "wifi")
            {
                this.ShowWindow();
            }
            else
            {
                if (Settings.Default.DeviceCurrentType == DeviceType.AndroidDevice)
                {
                    //完成vr2引导
                    this.tab.SelectedIndex = 19;
                }
                if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic)
                {
                    //vr头盔完成引导
                    this.tab.SelectedIndex = 21;
                }
                if (Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIONormal)
                {
                    //完成psvr引导
                    this.tab.SelectedIndex = 17;
                    gifImage_psvr.StartAnimate();
                }
            }
            SetPage(3);
        }


        //从链接一体机引导出来跳到配对网页
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The pairing link on index 8. VR_VALREVIOSonic gets its own pairing page, with a
            // language query outside zh_CN; every other type gets the same page in both languages.
            string httppath = "";
            if (Properties.Settings.Default.Language == "zh_CN")
            {
                httppath = Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic ? "https://www.vendor.example/air_pairing" : "https://www.vendor.example/pairing?treeid=002_1";
            }
            else
            {
                httppath = Settings.Default.DeviceCurrentType == DeviceType.VR_VALREVIOSonic ? "https://www.vendor.example/air_pairing?lang=en_US" : "https://www.vendor.example/pairing?treeid=002_1";
            }
            TheApp.ProcessStart(httppath);
        }




        //引导界面psvr返回
        private void PSVRback(object sender, RoutedEventArgs e)
        {
            // Leaves index 17 for index 8 or 16 depending on ValrevioOrNo. The animation stops
            // before leaving, and the second dot is lit.
            if (ValrevioOrNo)
            {
                this.tab.SelectedIndex = 8;
            }
            else
            {
                this.tab.SelectedIndex = 16;
            }
            gifImage_psvr.StopAnimate();
            this.SetPage(2);
        }
        //引导界面psvr下一步
        private void PSVRnext(object sender, RoutedEventArgs e)
        {
            // Stops the animation before the guide closes.
            gifImage_psvr.StopAnimate();

            this.ShowWindow();
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            TheApp.ProcessStart("http://download.vendor.example/download/home_m.html");
        }
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Moves from index 20 on to index 7.
            this.tab.SelectedIndex = 7;
        }


        private void Button_Click_23(object sender, RoutedEventArgs e)
        {
            // Returns from index 20 to index 5.
            this.tab.SelectedIndex = 5;
        }

        private void Button_Click_29(object sender, RoutedEventArgs e)
        {
            // Finishes the guide from index 21.
            this.ShowWindow();
        }

        //VR一体机引导出现问题
        private void Button_Click_34(object sender, RoutedEventArgs e)
        {
            // Returns from index 21 to index 8 or 16 depending on ValrevioOrNo, with the second dot
            // lit.
            this.SetPage(2);
            if (ValrevioOrNo)
            {
                this.tab.SelectedIndex = 8;
            }
            else
            {
                this.tab.SelectedIndex = 16;
            }
        }



        //VR大镜引导二
        private void VRGlassboot1(object sender, RoutedEventArgs e)
        {
            // Moves from index 22 to the radio choice page at index 3, with the second dot lit.
            this.tab.SelectedIndex = 3;
            this.SetPage(2);
        }
        //VR大镜引导三
        private void VRglass1Back(object sender, RoutedEventArgs e)
        {
            // Returns from index 22 to index 9.
            this.tab.SelectedIndex = 9;
        }






        /// <summary>
        /// Index 23 to 25 form a chain entered from index 5 under wifi with VR_VALREVIOSonic. The
        /// second button on index 23 moves to 24, on 24 to 25, and on 25 on to index 7; each first
        /// button steps one page back, with index 23 returning to index 5.
        /// </summary>
        private void Button_Click_35(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 24;
        }

        private void Button_Click_36(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 5;
        }

        private void Button_Click_37(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 25;
        }

        private void Button_Click_38(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 23;
        }

        private void Button_Click_39(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 24;
        }

        private void Button_Click_40(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 7;
        }

        /// <summary>
        /// Index 26 is reached from EndBtn under wifi with VR_VALREVIOSonic. Its first button
        /// returns to index 8, and its second finishes the guide.
        /// </summary>
        private void Button_Click_41(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 8;
        }

        private void Button_Click_42(object sender, RoutedEventArgs e)
        {
            this.ShowWindow();
        }

        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            TheApp.ProcessStart("http://download.vendor.example/download/home_vrglass.html");
        }
        /// <summary>
        /// 屏蔽ALT+F4等按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key press is marked handled in the tunneling phase, so no control in the
            // window receives KeyDown and no button can be pressed from the keyboard.
            e.Handled = true;
        }
        /// <summary>
        /// 屏蔽ALT+F4等按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Key releases are swallowed the same way, so no control receives KeyUp either.
            e.Handled = true;
        }

        private void Tab_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
