/*
 * Runs the survey window. The confirm command is enabled only while at least one reason is ticked
 * and no send is running. Confirming sends the chosen reasons to a web service, starts the
 * uninstaller beside the application and then kills its own process; cancel and close kill the
 * process without sending. The payload is UninstallReason serialized to JSON, DES-encrypted to hex
 * by DESEncrypt and posted with a five-second timeout. A reply is decoded back the same way.
 * Network, WMI and process-start errors are swallowed, so the uninstall path always continues.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Management;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;

namespace UninstallSurvey
{
	/// <summary>
	/// MainWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MainWindow : Window
	{
		MainViewModel m_ViewModel = null;

		public MainWindow()
		{
			InitializeComponent();
			m_ViewModel = new MainViewModel();
			this.DataContext = m_ViewModel;
			// Only confirm gets a can-execute handler; cancel has none, so it stays enabled.
			this.CommandBindings.Add(new CommandBinding(m_ViewModel.ConfirmCommand, ExecuteConfirmCommand, CanExecuteConfirmCommand));
			this.CommandBindings.Add(new CommandBinding(m_ViewModel.CancelCommand, ExecuteCancelCommand));
		}

		private void OnMinSizeClicked(object sender, RoutedEventArgs e)
		{
			WindowState = WindowState.Minimized;
		}

		private void OnCloseBtnClicked(object sender, RoutedEventArgs e)
		{
			Process.GetCurrentProcess().Kill();
		}

		private void OnMouseMoveWindow(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
				this.DragMove();
		}

		private void ExecuteCancelCommand(object sender, RoutedEventArgs e)
		{
			Process.GetCurrentProcess().Kill();
		}

		/// <summary>
		/// IsBusy is set before the send, so CanExecute returns false while the request is in
		/// flight. The send is awaited before the uninstaller starts and the process is killed.
		/// </summary>
		private async void ExecuteConfirmCommand(object sender, RoutedEventArgs e)
		{
			m_ViewModel.IsBusy = true;
			await SendUninstallReasonAsync();
			m_ViewModel.IsBusy = false;


			string appPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
			// The uninstaller is expected in the application base directory; if starting it fails,
			// the exception is ignored and the process is still killed.
			appPath = Path.Combine(appPath, "unins000.exe");

			try
			{
				ProcessStartInfo info = new ProcessStartInfo(appPath);
				info.Arguments = " /SILENT /SUPPRESSMSGBOXES";
				Process.Start(info);
			}
			catch
			{

			}

			Process.GetCurrentProcess().Kill();
		}

		public void CanExecuteConfirmCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			if (m_ViewModel.IsBusy)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = m_ViewModel.IsReason01 || m_ViewModel.IsReason02 || m_ViewModel.IsReason03 || m_ViewModel.IsReason04
				|| m_ViewModel.IsReason05 || m_ViewModel.IsReason06 || m_ViewModel.IsReason07;
		}

		/// <summary>
		/// Builds the ticked reason codes in order and trims the trailing comma: reasons 2 and 5
		/// give "2,5", and no ticked reason gives "".
		/// </summary>
		private string GetReason()
		{
			StringBuilder reasons = new StringBuilder("");
			if (m_ViewModel.IsReason01)
			{
				reasons.Append("1,");
			}
			if (m_ViewModel.IsReason02)
			{
				reasons.Append("2,");
			}
			if (m_ViewModel.IsReason03)
			{
				reasons.Append("3,");
			}
			if (m_ViewModel.IsReason04)
			{
				reasons.Append("4,");
			}
			if (m_ViewModel.IsReason05)
			{
				reasons.Append("5,");
			}
			if (m_ViewModel.IsReason06)
			{
				reasons.Append("6,");
			}
			if (m_ViewModel.IsReason07)
			{
				reasons.Append("7,");
			}

			string resultReason = "";
			if (reasons.Length > 1)
			{
				resultReason = reasons.ToString(0, reasons.Length - 1);
			}

			return resultReason;
		}

		public async Task SendUninstallReasonAsync()
		{
			// Task.Run moves the request off the UI thread, so GetReason and OtherReason read the
			// view model from a background thread.
			await Task.Run(async () =>
			{
				string serverAddr = "https://appservices.example/survey/TallyPCHome/";
				try
				{
					UninstallReason localReason = new UninstallReason()
					{
						userid = "000",
						macip = MainWindow.GetMacAddr(),
						buttontype = 9.ToString(),
						totalid = GetStatisticsId(),
						reasonbuttontype = GetReason(),
						other = m_ViewModel.OtherReason,
					};
					var content = JsonConvert.SerializeObject(localReason);

					try
					{
						string requestAction = "saveTallyUninstallButtonMsg";

						HttpClient client = new HttpClient();

						client.BaseAddress = new Uri(serverAddr);
						client.Timeout = new TimeSpan(0, 0, 5);
						ByteArrayContent httpContent = new ByteArrayContent(DESEncrypt.DesEncrypt(content));

						try
						{
							using (HttpResponseMessage response = await client.PostAsync(requestAction, httpContent))
							{
								response.EnsureSuccessStatusCode();

								string responseText = await response.Content.ReadAsStringAsync();
								// Replies of zero or one character are skipped; longer replies are
								// treated as hex ciphertext and decrypted only for console output.
								if (responseText.Length > 1)
								{
									string decrypted = DESEncrypt.DesDecrypt(DESEncrypt.StrToHexByte(responseText));
									Console.WriteLine("Rigister Logoff Res:" + decrypted);
								}
							}
						}
						catch (Exception ex)
						{
						}
						client.Dispose();
					}
					catch (Exception ex)
					{

					}
				}
				catch (Exception ee)
				{
				}
			});
		}

		public static string GetMacAddr()
		{
			string retStr = "";
			try
			{
				ManagementClass adapterConfig = new ManagementClass("Win32_NetworkAdapterConfiguration");
				ManagementObjectCollection colInstances = adapterConfig.GetInstances();
				foreach (ManagementObject obj in colInstances)
				{
					// Takes the MAC of the first adapter whose IPEnabled is true; the result stays
					// "" if there is none or if WMI throws.
					if ((bool)obj["IPEnabled"])
					{
						retStr = obj["MacAddress"].ToString();
						break;
					}
				}
			}
			catch (Exception ex)
			{
			}

			return retStr;
		}

		public static string GetStatisticsId()
		{
			DateTime dt = DateTime.Now;
			dt = dt.ToUniversalTime();
			// Ticks are 100 ns, so dividing by 10,000,000 gives whole seconds since 1970 UTC; at
			// 90 seconds with MAC "AA:BB:CC:DD:EE:FF" the id is "90AABBCCDDEEFF".
			long t = (dt.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, 0).Ticks) / 10000000;
			string mac = GetMacAddr();
			mac = mac.Replace(":", "");
			return string.Format("{0}{1}", t, mac);
		}
	}
}
