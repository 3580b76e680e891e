/*
 * Shows one device's icon and battery state. The CurrentEnergy setter turns a raw energy code into
 * dependency-property values, tooltip text and image visibility. SetEnergyImg picks a gray or
 * white device picture and paints it through Foreground. Devicetype, and the directly-connected
 * flag set by ConnectHandOrBase, decide whether a battery reading is shown at all, so both should
 * be set before energy values arrive. All display text comes from resource keys looked up with
 * FindResource.
 */
using GALVAFEN.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GALVAFEN
{
    /// <summary>
    /// DevIconControlor.xaml 的交互逻辑
    /// </summary>
    public partial class DevIconControlor : UserControl
    {
        /// <summary>
        /// Mirror of the latest energy code, written only inside the dispatcher action of the
        /// CurrentEnergy setter, so bindings update on the UI thread.
        /// </summary>
        public int CurrentDianliang
        {
            get { return (int)GetValue(CurrentDianliangProperty); }
            set { SetValue(CurrentDianliangProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CurrentDianliang.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CurrentDianliangProperty =
            DependencyProperty.Register("CurrentDianliang", typeof(int), typeof(DevIconControlor), new PropertyMetadata(0));
        public string HardVersion
        {
            get { return (string)GetValue(HardVersionProperty); }
            set { SetValue(HardVersionProperty, value); }
        }

        // Using a DependencyProperty as the backing store for HardVersion.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HardVersionProperty =
            DependencyProperty.Register(nameof(HardVersion), typeof(string), typeof(DevIconControlor), new PropertyMetadata(""));
        /// <summary>
        /// Tooltip text chosen by the CurrentEnergy setter: a resource string for the low, charging
        /// or full states, or a percentage.
        /// </summary>
        public string ToolTipDianliang
        {
            get { return (string)GetValue(ToolTipDianliangProperty); }
            set { SetValue(ToolTipDianliangProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ToolTipDianliang.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ToolTipDianliangProperty =
            DependencyProperty.Register(nameof(ToolTipDianliang), typeof(string), typeof(DevIconControlor), new PropertyMetadata(""));

        public DevIconControlor()
        {
            InitializeComponent();
            // English text gets smaller fonts and a shifted tooltip margin.
            if (Settings.Default.Language == "en_US")
            {
                tbsbdl.FontSize = 11;
                tbgjbb.FontSize = 10;
                spTooltip.Margin = new Thickness(2, 9, 0, 0);
            }
            // Because the field starts at 0, assigning 0 before any other value returns early and
            // leaves the icon untouched.
            _CurrentEnergy = 0;
        }

        /// <summary>
        /// Defaults to the headset type; the energy setter and SetEnergyImg read it on every
        /// change, so it must be set before energy values arrive.
        /// </summary>
        public OBTAVEX.EValrevioDeviceType Devicetype { get; set; } = OBTAVEX.EValrevioDeviceType.eHmd;
        int _CurrentEnergy;
        bool m_IsZhilian = false;
        public int CurrentEnergy
        {
            get
            {
                return _CurrentEnergy;
            }
            set
            {
                // Assigning the same code again skips all UI work.
                if (_CurrentEnergy == value) return;
                // The queued action reads _CurrentEnergy, which is updated below. When the setter
                // runs on the UI thread, the action runs after the setter returns and so sees the
                // new value.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    CurrentDianliang = value;
                    // Headsets and directly connected devices report no battery, so the gauge is
                    // hidden and the tooltip says that no charging is needed; only the two headset
                    // types also replace the status text.
                    if (Devicetype == OBTAVEX.EValrevioDeviceType.eHmd || Devicetype == OBTAVEX.EValrevioDeviceType.eCv1HeadAir || m_IsZhilian)
                    {
                        imgDianliang.Visibility = Visibility.Hidden;
                        if (Devicetype == OBTAVEX.EValrevioDeviceType.eHmd || Devicetype == OBTAVEX.EValrevioDeviceType.eCv1HeadAir)
                            tbsbdl.Text = this.FindResource("StrStatusPageHead").ToString();
                        ToolTipDianliang = this.FindResource("v19wuxuchongdian").ToString();
                    }
                    else
                    {
                        imgDianliang.Visibility = _CurrentEnergy != 0 ? Visibility.Visible : Visibility.Collapsed;
                        // Codes 241 through 245 show the charging image, so a full reading of 245
                        // still shows it.
                        imgChongdianzhong.Visibility = (_CurrentEnergy > 240) && (_CurrentEnergy < 246) ? Visibility.Visible : Visibility.Collapsed;

                        int _CurrentDianliang = _CurrentEnergy;
                        // Decoding: a value of at most 8 is low, 241 to 244 is charging, 245 is
                        // full, and anything else is a percentage capped at 100. For example, 57
                        // shows 57%, and 250 falls through to the cap and shows 100%.
                        if (_CurrentDianliang <= 8)
                        {
                            ToolTipDianliang = this.FindResource("v19dianliangdi").ToString();
                        }
                        else if (_CurrentDianliang >= 241 && _CurrentDianliang < 245)
                        {
                            ToolTipDianliang = this.FindResource("v19chongdianzhong").ToString();
                        }
                        else if (_CurrentDianliang == 245)
                        {
                            ToolTipDianliang = this.FindResource("v19yichongman").ToString();
                        }
                        else
                        {
                            if (_CurrentDianliang > 100)
                            {
                                _CurrentDianliang = 100;
                            }
                            ToolTipDianliang = $"{_CurrentDianliang}%";
                        }
                    }
                }));

                _CurrentEnergy = value;
                // The picture is chosen right away on the calling thread, while the text updates
                // wait for the dispatcher.
                this.SetEnergyImg(_CurrentEnergy != 0);
            }
        }

        /// <summary>
        /// Only stores the flag, hides the gauge when directly connected and swaps which tooltip
        /// panel is visible; the battery text is recomputed on the next energy change.
        /// </summary>
        public void ConnectHandOrBase(bool iszhilian)
        {
            m_IsZhilian = iszhilian;
            if (m_IsZhilian)
            {
                imgDianliang.Visibility = Visibility.Hidden;
            }
            spTooltip.Visibility = iszhilian ? Visibility.Collapsed : Visibility.Visible;
            spTooltipZhilian.Visibility = iszhilian ? Visibility.Visible : Visibility.Collapsed;
        }

        void SetEnergyImg(bool bHasEnergy)
        {
            string strImgPath = "";
            // With no energy the gray picture is used and the tooltip grid is hidden; the two
            // headset types share one gray image but have separate white ones.
            if (false == bHasEnergy)
            {
                switch (Devicetype)
                {
                    case OBTAVEX.EValrevioDeviceType.eHmd:
                    case OBTAVEX.EValrevioDeviceType.eCv1HeadAir:
                        strImgPath = "PC1.16-191112/" + "86x86-head-air-cv1-gray.png";
                        break;
                    case OBTAVEX.EValrevioDeviceType.eLeftController:
                    case OBTAVEX.EValrevioDeviceType.eRightController:
                        strImgPath = "PC1.16-191112/" + "86x86-controller-gray.png";
                        break;
                    case OBTAVEX.EValrevioDeviceType.eBaseStation:
                        strImgPath = "PC1.16-191112/" + "86x86-base-gray.png";
                        break;
                    default:
                        break;
                }
                gridTooltip.Visibility = Visibility.Hidden;
            }
            else
            {
                switch (Devicetype)
                {
                    case OBTAVEX.EValrevioDeviceType.eHmd:
                        strImgPath = "PC1.16-191112/" + "86x86-head-cv1-white.png";
                        break;
                    case OBTAVEX.EValrevioDeviceType.eLeftController:
                    case OBTAVEX.EValrevioDeviceType.eRightController:
                        strImgPath = "PC1.16-191112/" + "86x86-controller-white.png";
                        break;
                    case OBTAVEX.EValrevioDeviceType.eBaseStation:
                        strImgPath = "PC1.16-191112/" + "86x86-base-white.png";
                        break;
                    case OBTAVEX.EValrevioDeviceType.eCv1HeadAir:
                        strImgPath = "PC1.16-191112/" + "86x86-head-air-white.png";
                        break;
                }
                gridTooltip.Visibility = Visibility.Visible;
            }

            // The picture is loaded as an application resource through a pack URI under Assets.
            var brush = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/" + "Assets/" + strImgPath, UriKind.Absolute)));
            this.Foreground = brush;
        }
    }
}
