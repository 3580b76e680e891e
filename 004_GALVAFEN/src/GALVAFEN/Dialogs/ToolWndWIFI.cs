using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Newtonsoft.Json.Linq;
using GALVAFEN.DataRecords.SaveInfo;
using GALVAFEN.ViewModel;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// The toolkit's network tool: the connected headset, its measured delay, and the Wi-Fi networks
    /// the headset reported (ZMQ 0206), one bar per network on its channel.
    /// </summary>
    public class ToolWndWIFI : Window
    {
        const string ToolName = "网络检测工具";
        private static ToolWndWIFI m_Instance;
        private readonly StackPanel m_Networks = new StackPanel();

        private ToolWndWIFI()
        {
            Title = CommonHelper.ExeName;
            Width = 480;
            Height = 420;
            DataContext = ToolWndViewModel.CreateInstance();
            var body = new StackPanel { Margin = new Thickness(16) };
            body.Children.Add(Line("DeviceName"));
            body.Children.Add(Line("DeviceIp"));
            var delay = new StackPanel { Orientation = Orientation.Horizontal };
            delay.Children.Add(new TextBlock { Text = Application.Current?.TryFindResource("StrNetworkDelay") + ": " });
            delay.Children.Add(Line("Networkdelay"));
            body.Children.Add(delay);
            body.Children.Add(new TextBlock { Text = Application.Current?.TryFindResource("StrWifiChannel") as string, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 12, 0, 4) });
            body.Children.Add(m_Networks);
            Content = new ScrollViewer { Content = body };
            Closing += (s, e) =>
            {
                e.Cancel = true;
                Hide();
                ClickVALREVIOToolkit.CreateCloseInstance(ToolName);
            };
        }

        private static TextBlock Line(string path)
        {
            var text = new TextBlock();
            text.SetBinding(TextBlock.TextProperty, new Binding(path));
            return text;
        }

        public static ToolWndWIFI CreateInstance()
        {
            return m_Instance ?? (m_Instance = new ToolWndWIFI());
        }

        /// <summary>
        /// wifiInfo is the body of the headset's report: every object in it that has a "channel" is a
        /// network, with its "ssid" and signal "level" (dBm).
        /// </summary>
        public void DrawWIFI(object wifiInfo)
        {
            m_Networks.Children.Clear();
            JToken report;
            try
            {
                report = JToken.Parse(wifiInfo?.ToString() ?? "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("DrawWIFI", ex);
                return;
            }
            var networks = report.SelectTokens("$..[?(@.channel)]").OfType<JObject>();
            foreach (var network in networks.OrderBy(n => (int?)n["channel"] ?? 0))
            {
                int level = (int?)network["level"] ?? -100;
                var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 2) };
                row.Children.Add(new TextBlock { Text = $"{network["channel"],3}", Width = 40 });
                row.Children.Add(new Border { Width = Math.Max(4, (level + 100) * 3), Height = 12, Background = Brushes.DarkOrange });
                row.Children.Add(new TextBlock { Text = $" {network["ssid"]} ({level} dBm)" });
                m_Networks.Children.Add(row);
            }
        }
    }
}
