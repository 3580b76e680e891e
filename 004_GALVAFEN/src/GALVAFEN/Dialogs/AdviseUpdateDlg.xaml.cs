/*
 * A topmost prompt, kept out of the taskbar, that shows a new version's name, prefixed with "V",
 * and its description. Accepting closes the prompt and starts the update through
 * SettingContentControl. Declining saves versionname in Settings.Default.IgnoreVersion, then
 * closes. Only the transparent strip across the top can drag the window.
 */
using System.Windows;
using System.Windows.Input;

namespace GALVAFEN.Dialogs
{
	public partial class AdviseUpdateDlg : Window
	{
		private VersionInfo version;

		public AdviseUpdateDlg(VersionInfo versionInfo)
		{
			InitializeComponent();

			version = versionInfo;
			this.VersionInfo.Text = versionInfo.description;
			this.VersionLabel.Content = "V" + versionInfo.versionname;
			this.Topmost = true;
			this.ShowInTaskbar = false;
		}
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			NativeInterfaces.EnableBlur(this);
		}

		private void OnDragMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				DragMove();
			}
		}

		private void OnUpdateClicked(object sender, RoutedEventArgs e)
		{
			this.Close();
			Pages.SettingContentControl.CreateInstance().OnUpdateClicked(false);
		}

		private void OnNotUpdate(object sender, RoutedEventArgs e)
		{
			Properties.Settings.Default.IgnoreVersion = version.versionname;
			this.Close();
		}
	}
}
