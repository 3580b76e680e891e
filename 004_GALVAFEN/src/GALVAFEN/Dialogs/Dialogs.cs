using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GALVAFEN.Common;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// The layout of the app's small dialogs: a message and a row of buttons; OK sets DialogResult true,
    /// Cancel false.
    /// </summary>
    public class MessageDialog : Window
    {
        protected readonly TextBlock Message = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 16) };
        protected readonly StackPanel Body = new StackPanel { Margin = new Thickness(20) };
        protected readonly StackPanel Buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };

        /// <summary>
        /// A dialog that is only shown, not shown modally, closes on OK.
        /// </summary>
        protected MessageDialog(string message, string okText, bool withCancel, bool modal = true)
        {
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Title = CommonHelper.ExeName;
            Message.Text = message;
            Body.Children.Add(Message);
            Body.Children.Add(Buttons);
            Content = Body;
            AddButton(okText ?? Text("StrOK"), modal ? true : (bool?)null);
            if (withCancel)
            {
                AddButton(Text("StrCancel"), false);
            }
        }

        protected Button AddButton(string text, bool? result)
        {
            var button = new Button { Content = text, MinWidth = 90, Margin = new Thickness(8, 0, 0, 0) };
            button.Click += (s, e) =>
            {
                if (result.HasValue)
                {
                    DialogResult = result;
                }
                else
                {
                    Close();
                }
            };
            Buttons.Children.Add(button);
            return button;
        }

        /// <summary>
        /// The string resource of that key, or the key when there is none.
        /// </summary>
        public static string Text(string key)
        {
            return Application.Current?.TryFindResource(key) as string ?? key;
        }
    }

    /// <summary>
    /// A yes/no question; without a message it warns that the network is slow.
    /// </summary>
    public class ConfirmWindow : MessageDialog
    {
        public ConfirmWindow() : this(Text("StrNetworkPoor"))
        {
        }

        public ConfirmWindow(string msg) : this(msg, null)
        {
        }

        public ConfirmWindow(string msg, string okText) : base(msg, okText, true)
        {
        }
    }

    public static class CustomMessageBox
    {
        public static void Show(string msg)
        {
            new InformationWindow(msg).ShowDialog();
        }

        private class InformationWindow : MessageDialog
        {
            public InformationWindow(string msg) : base(msg, null, false)
            {
            }
        }
    }

    /// <summary>
    /// A notice the user acknowledges.
    /// </summary>
    public class UserKonwnTemplate : MessageDialog
    {
        public UserKonwnTemplate() : base("", null, false)
        {
        }

        public void SetContent(string content)
        {
            Message.Text = content;
        }
    }

    /// <summary>
    /// Warns that the base station or controllers were not found; OK connects anyway.
    /// </summary>
    public class DeviceStatusWaringing : MessageDialog
    {
        public DeviceStatusWaringing(WaringTypes type) : base(Text(type == WaringTypes.LostBase ? "StrLostBase" : type == WaringTypes.Lost2Hands ? "StrLost2Hands" : "StrLost1Hand"), null, true)
        {
        }
    }

    /// <summary>
    /// Lists the third-party SteamVR drivers that may take over the headset.
    /// </summary>
    public class CheckSteamDrivers : MessageDialog
    {
        public CheckSteamDrivers(string driverNames) : base(Text("StrSteamDrivers") + Environment.NewLine + string.Join(Environment.NewLine, driverNames.Split(',')), null, false, false)
        {
        }
    }

    /// <summary>
    /// Asked on the first close: keep running in the tray, or exit. Sets Settings.AppCloseType.
    /// </summary>
    public class CloseWindow : MessageDialog
    {
        private readonly RadioButton m_Minimize = new RadioButton { Content = Text("StrCloseMin"), IsChecked = true };
        private readonly RadioButton m_Exit = new RadioButton { Content = Text("StrCloseExit") };

        public CloseWindow() : base(Text("StrCloseTitle"), null, true)
        {
            WindowStartupLocation = WindowStartupLocation.Manual;
            Body.Children.Insert(1, m_Minimize);
            Body.Children.Insert(2, m_Exit);
            m_Exit.Margin = new Thickness(0, 0, 0, 16);
            Closing += (s, e) =>
            {
                if (DialogResult == true)
                {
                    Properties.Settings.Default.AppCloseType = m_Exit.IsChecked == true ? "Close" : "Minimize";
                }
            };
        }
    }

    /// <summary>
    /// The last step of the main window's tour: set up a headset that streams over Wi-Fi, or one
    /// connected by cable. OK opens the user guide for that kind.
    /// </summary>
    public class SelectVRorPC_YouXian_Set : MessageDialog
    {
        private readonly RadioButton m_Wifi = new RadioButton { Content = Text("StrSelectVR"), IsChecked = true };
        private readonly RadioButton m_Wired = new RadioButton { Content = Text("StrSelectPC") };

        public SelectVRorPC_YouXian_Set() : base(Text("StrUserManual"), null, true)
        {
            Body.Children.Insert(1, m_Wifi);
            Body.Children.Insert(2, m_Wired);
            m_Wired.Margin = new Thickness(0, 0, 0, 16);
            Closing += (s, e) =>
            {
                if (DialogResult == true)
                {
                    GlobalParameters.Instance.UserGuideWifiType = m_Wifi.IsChecked == true ? "wifi" : "wired";
                }
            };
        }
    }
}
