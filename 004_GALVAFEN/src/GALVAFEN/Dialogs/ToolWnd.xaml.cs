/*
 * Runs one tool window that starts helper programs and is hidden rather than closed. Each launcher
 * first records the click through ClickVALREVIOToolkit.CreateStartInstance and
 * DataStatistics.Instance.SaveBase. It then scans the running processes by name and starts the
 * helper from a folder under the application base directory only when no match is found, so
 * repeated clicks never open a second copy. A Button marks its mouse-down as handled, so a
 * Border's handler runs only for presses outside its inner Button; both paths call the same
 * launcher. Closing hides the window and re-enables the owner, and minimizing also minimizes the
 * owner.
 */
using GALVAFEN.CoreFiles;
using GALVAFEN.DataRecords;
using GALVAFEN.DataRecords.SaveInfo;
using GALVAFEN.Pages;
using GALVAFEN.Properties;
using ValrevioWpfCommon;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALVAFEN.Dialogs
{
	/// <summary>
	/// ToolWnd.xaml 的交互逻辑
	/// </summary>
	public partial class ToolWnd : Window
	{
		/// <summary>
		/// Created once by CreateInstance and never reset, since every close path only hides the
		/// window.
		/// </summary>
		private static ToolWnd _Singleton = null;
		private static object SingletonLock = new object();

		/// <summary>
		/// Win32 call used after the updater starts to bring its main window to the front.
		/// </summary>
		[DllImport("USER32.DLL")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		private ToolWnd()
		{
			InitializeComponent();
		}
		private void OnCloseBtnClicked(object sender, RoutedEventArgs e)
		{
			Hide();
			Window owner = this.Owner;
			if (owner != null)
			{
				owner.IsHitTestVisible = true;
			}
		}
		/// <summary>
		/// Uses double-checked locking so only one window is built. The owner is set to
		/// TheApp.TheMainWindow at creation, so the main window must exist before the first call.
		/// </summary>
		public static ToolWnd CreateInstance()
		{
			if (_Singleton == null)
			{
				lock (SingletonLock)
				{
					if (_Singleton == null)
					{
						_Singleton = new ToolWnd
						{
							Owner = TheApp.TheMainWindow
						};
					}
				}
			}
			return _Singleton;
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
		/// ToolSignButton is set only while this window is not active, but FirmwareSignButton is
		/// always set; GuJian sets FirmwareSignButton back to false.
		/// </summary>
		public void UpdateMessage()
		{
			if (!CreateInstance().IsActive)
				Settings.Default.ToolSignButton = true;

			Settings.Default.FirmwareSignButton = true;
		}
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			ZhenDuan();

		}

		private void ZhenDuan()
		{
			//统计
			ClickVALREVIOToolkit clickVALREVIOToolkit = ClickVALREVIOToolkit.CreateStartInstance("诊断观察器");
			DataStatistics.Instance.SaveBase(clickVALREVIOToolkit);
			bool isRunning = false;
			// The scan keeps going after a match; isRunning ends true if any process name equals the
			// tool's name exactly, including case.
			foreach (Process pro in Process.GetProcesses())//遍历系统任务管理器中的进程
			{
				if (pro.ProcessName == "VALREVIO_PC Self-test tool")
				{
					isRunning = true;
				}
			}
			if (isRunning == false)
				Process.Start(AppDomain.CurrentDomain.BaseDirectory + @"\Demoscene\VALREVIO_PC Self-test tool.exe");
		}

		private void GuJianUpdate(object sender, RoutedEventArgs e)
		{
			GuJian();
		}

		private void GuJian()
		{
			//统计
			ClickVALREVIOToolkit clickVALREVIOToolkit = ClickVALREVIOToolkit.CreateStartInstance("固件升级器");
			DataStatistics.Instance.SaveBase(clickVALREVIOToolkit);

			Properties.Settings.Default.FirmwareSignButton = false;
			bool isRunning = false;
			foreach (Process pro in Process.GetProcesses())//遍历系统任务管理器中的进程
			{
				// The name is upper-cased before comparing, so this match ignores case, unlike the
				// other launchers.
				if (pro.ProcessName.ToUpper() == "VALREVIO_UPDATE")
				{
					isRunning = true;
				}
			}
			// Starts the updater only when none is running and its executable exists in the
			// folder.
			if (isRunning == false && File.Exists((AppDomain.CurrentDomain.BaseDirectory + @"\VALREVIO_UPDATE\VALREVIO_UPDATE.exe")))
			{
				Process process = new Process();//创建进程
				// With the default shell execute, the bare file name is looked up in
				// WorkingDirectory, which is set below.
				ProcessStartInfo processStartInfo = new ProcessStartInfo("VALREVIO_UPDATE.exe");
				// Gives space-separated key=value pairs, for example "userid=42 mac=<mac>
				// totalid=7".
				processStartInfo.Arguments = "userid=" + DataStatistics.Instance.UserId + " mac=" + CommonFun.GetMacAddr() + " totalid=" + DataStatistics.Instance.StatisticsTotalId;
				processStartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory + "VALREVIO_UPDATE";

				process.StartInfo = processStartInfo;
				if (process.Start())
				{
					// The main window exists only once the updater is waiting for input.
					process.WaitForInputIdle(5000);
					SetForegroundWindow(process.MainWindowHandle);
				}
			}
		}

		/// <summary>
		/// Dispatcher.Invoke runs the drawing on the UI thread, so background threads can call
		/// this; the caller waits until the draw finishes.
		/// </summary>
		public void Refreshwifi(string wifi)
		{
			this.Dispatcher.Invoke(new Action(() => ToolWndWIFI.CreateInstance().DrawWIFI(wifi)));
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			YiJianXiuFu();
		}

		private void YiJianXiuFu()
		{
			try
			{
				//统计
				ClickVALREVIOToolkit clickVALREVIOToolkit = ClickVALREVIOToolkit.CreateStartInstance("一键修复");
				DataStatistics.Instance.SaveBase(clickVALREVIOToolkit);

				bool isRunning = false;
				foreach (Process pro in Process.GetProcesses())//遍历系统任务管理器中的进程
				{
					if (pro.ProcessName == "HomeRepair")
					{
						isRunning = true;
					}
				}
				if (isRunning == false)
				{
					// The language setting is passed as the helper's only argument; any failure to
					// start is swallowed by the catch below.
					Process.Start(AppDomain.CurrentDomain.BaseDirectory + @"\HomeRepair\HomeRepair.exe", Settings.Default.Language);
				}
			}
			catch (Exception)
			{

			}
		}

		private void BtbWifi_Click(object sender, RoutedEventArgs e)
		{
			StartWIFI();
		}

		private void StartWIFI()
		{
			//统计
			ClickVALREVIOToolkit clickVALREVIOToolkit = ClickVALREVIOToolkit.CreateStartInstance("网络检测工具");
			DataStatistics.Instance.SaveBase(clickVALREVIOToolkit);
			ToolWndWIFI.CreateInstance().Show();
		}
		private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			StartWIFI();
		}

		private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
		{
			YiJianXiuFu();
		}

		private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
		{
			GuJian();
		}

		private void Border_MouseLeftButtonDown_4(object sender, MouseButtonEventArgs e)
		{
			ZhenDuan();
		}

		/// <summary>
		/// The close is cancelled and the window hidden, because a closed WPF window cannot be
		/// shown again, and CreateInstance would hand back that dead instance.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Window owner = this.Owner;
			if (owner != null)
			{
				owner.IsHitTestVisible = true;
			}
			e.Cancel = true;
			Hide();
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

		/// <summary>
		/// The video recording launcher follows the same pattern: record the click, check for a
		/// running copy, and start the tool with the language argument, swallowing any exception.
		/// </summary>
		private void Border_MouseLeftButtonDown_5(object sender, MouseButtonEventArgs e)
		{
			try
			{
				//统计
				ClickVALREVIOToolkit clickVALREVIOToolkit = ClickVALREVIOToolkit.CreateStartInstance("视频录制工具");
				DataStatistics.Instance.SaveBase(clickVALREVIOToolkit);
				bool isRunning = false;
				foreach (Process pro in Process.GetProcesses())//遍历系统任务管理器中的进程
				{
					if (pro.ProcessName == "MR")
					{
						isRunning = true;
					}
				}
				if (isRunning == false)
				{
					Process.Start(AppDomain.CurrentDomain.BaseDirectory + @"\NOLOMR\MR.exe", Settings.Default.Language);
				}
			}
			catch (Exception)
			{

			}
		}
	}
}
