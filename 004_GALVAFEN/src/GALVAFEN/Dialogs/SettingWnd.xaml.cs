/*
 * Runs one settings window that hosts the control returned by
 * SettingContentControl.CreateInstance. CreateInstance builds it once, with the main window as
 * owner. The close button and the system close both hide it and re-enable hit testing on the
 * owner. Only the close button also clears FirstClose and writes the encoder settings. Minimizing
 * also minimizes the owner.
 */
using GALVAFEN.CoreFiles;
using GALVAFEN.DataRecords;
using GALVAFEN.DataRecords.SaveInfo;
using GALVAFEN.Pages;
using GALVAFEN.Properties;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace GALVAFEN.Dialogs
{
	/// <summary>
	/// 设置窗口
	/// </summary>
	public partial class SettingWnd : Window
	{
		private static SettingWnd _Singleton = null;
		private static object SingletonLock = new object();
		private SettingWnd()
		{
			InitializeComponent();
			// AdviseUpdateDlg reaches the same control through
			// SettingContentControl.CreateInstance to start an update.
			SetCC.Children.Add(SettingContentControl.CreateInstance());
		}
		
		public static SettingWnd CreateInstance()
		{
			if (_Singleton == null)
			{
				lock (SingletonLock)
				{
					if (_Singleton == null)
					{
						_Singleton = new SettingWnd
						{
							Owner = TheApp.TheMainWindow
						};
					}
				}
			}
			return _Singleton;
		}
		private void OnCloseBtnClicked(object sender, RoutedEventArgs e)
		{
			Properties.Settings.Default.FirstClose = false;
			Hide();
			// Writes RenderIndex and bitrate from the settings every time the close button hides
			// the window; closing through Window_Closing skips this write.
			CommonHelper.WriteEncoderConfig(Settings.Default.RenderIndex, Settings.Default.bitrate, false);
			Window owner = this.Owner;
			if (owner != null)
			{
				owner.IsHitTestVisible = true;
			}
		}

		private void OnMouseMoveWindow(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				DragMove();
			}
		}

		private void OnMinSizeClicked(object sender, RoutedEventArgs e)
		{
			WindowState = WindowState.Minimized;
		}

		/// <summary>
		/// The close is cancelled so the window survives; a closed WPF window cannot be shown
		/// again, and the instance returned by CreateInstance would be dead.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			Hide();
			Window owner = this.Owner;
			if (owner != null)
			{
				owner.IsHitTestVisible = true;
			}
			e.Cancel = true;
		}
		protected override void OnStateChanged(EventArgs e)
		{
			base.OnStateChanged(e);
			if (WindowState == WindowState.Minimized)
			{
				Window owner = this.Owner;
				if (owner != null)
				{
					owner.WindowState = WindowState.Minimized;
				}
			}
		}
	}
}
