using System;
using System.Windows;
using System.Windows.Controls;
using GALVAFEN.Common;
using GALVAFEN.Dialogs;

namespace GALVAFEN.View.YunJiaSu
{
    /// <summary>
    /// The small windows of the Wi-Fi speed-up: each is created once and hidden instead of closed.
    /// </summary>
    public class JiaSuWindow : Window
    {
        protected readonly StackPanel Body = new StackPanel { Margin = new Thickness(20) };

        protected JiaSuWindow(string textKey)
        {
            Width = 360;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Title = CommonHelper.ExeName;
            Body.Children.Add(new TextBlock { Text = MessageDialog.Text(textKey), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });
            Content = Body;
            Closing += (s, e) =>
            {
                e.Cancel = true;
                Hide();
            };
        }

        protected Button AddButton(string textKey, Action click)
        {
            var button = new Button { Content = MessageDialog.Text(textKey), MinWidth = 90, Margin = new Thickness(0, 4, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            button.Click += (s, e) => click();
            Body.Children.Add(button);
            return button;
        }
    }

    /// <summary>
    /// Shown while the router switches its channel. The headset link reports the end of the switch:
    /// the window hides, and a failure shows JiaSuFail.
    /// </summary>
    public class JiaSuZhong : JiaSuWindow
    {
        private static JiaSuZhong m_Instance;

        private JiaSuZhong() : base("StrJiaSuZhong")
        {
            ValrevioInterfaceCLI._changeChannelResultEvent = OnChangeChannelResult;
        }

        public static JiaSuZhong CreateInstance()
        {
            return m_Instance ?? (m_Instance = new JiaSuZhong());
        }

        private void OnChangeChannelResult(bool succeed)
        {
            GlobalParameters.Instance.ChangeChannelIp = null;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Hide();
                if (!succeed)
                {
                    JiaSuFail.CreateInstance().Show();
                }
            }));
        }
    }

    public class JiaSuFail : JiaSuWindow
    {
        private static JiaSuFail m_Instance;

        public event Action ReTrybtn;

        private JiaSuFail() : base("StrJiaSuFail")
        {
            AddButton("StrRetry", () => ReTrybtn?.Invoke());
        }

        public static JiaSuFail CreateInstance()
        {
            return m_Instance ?? (m_Instance = new JiaSuFail());
        }
    }

    /// <summary>
    /// Tells that the router can switch to a faster channel; "don't show again" clears
    /// Settings.YunJiaSuTip.
    /// </summary>
    public class JiaSuTip : JiaSuWindow
    {
        private static JiaSuTip m_Instance;

        private JiaSuTip() : base("StrJiaSuTip")
        {
            var notAgain = new CheckBox { Content = MessageDialog.Text("StrNotAgain") };
            Body.Children.Add(notAgain);
            AddButton("StrOK", () =>
            {
                if (notAgain.IsChecked == true)
                {
                    Properties.Settings.Default.YunJiaSuTip = false;
                }
                Hide();
            });
        }

        public static JiaSuTip CreateInstance()
        {
            return m_Instance ?? (m_Instance = new JiaSuTip());
        }
    }
}
