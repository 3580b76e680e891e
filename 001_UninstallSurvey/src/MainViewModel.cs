/*
 * Holds the survey state the window binds to: seven reason flags, a free-text reason, a busy flag
 * and two routed commands whose handlers MainWindow attaches. UninstallReason is the request
 * payload serialized to JSON, so its lowercase property names become the JSON field names.
 * NotifyObjectBase raises PropertyChanged for each setter that calls it, which keeps bound check
 * boxes and the text box in step.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace UninstallSurvey
{
	public class UninstallReason
	{
		public string totalid { get; set; }
		public string userid { get; set; }
		public string macip { get; set; }
		public string buttontype { get; set; }
		//退出原因码：多个用逗号分割
		public string reasonbuttontype { get; set; }
		//退出原因自定义上传
		public string other { get; set; }
		/// <summary>
		/// MainWindow never sets this property, so every payload carries "1".
		/// </summary>
		public string nhversion { get; set; } = "1";
	}

	public class NotifyObjectBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// With the default null name, WPF treats the event as "all properties changed".
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public class MainViewModel : NotifyObjectBase
	{
		private bool m_IsBusy = false;
		private bool m_IsReason01 = false;
		private bool m_IsReason02 = false;
		private bool m_IsReason03 = false;
		private bool m_IsReason04 = false;
		private bool m_IsReason05 = false;
		private bool m_IsReason06 = false;
		private bool m_IsReason07 = false;
		private string m_OtherReason;

		public bool IsBusy
		{
			get { return m_IsBusy; }
			// The setter raises no notification; CanExecuteConfirmCommand reads the field directly
			// each time WPF requeries the command.
			set { m_IsBusy = value; }
		}

		public bool IsReason01
		{
			get { return m_IsReason01; }
			set { m_IsReason01 = value; OnPropertyChanged("IsReason01"); }
		}

		public bool IsReason02
		{
			get { return m_IsReason02; }
			set { m_IsReason02 = value; OnPropertyChanged("IsReason02"); }
		}

		public bool IsReason03
		{
			get { return m_IsReason03; }
			set { m_IsReason03 = value; OnPropertyChanged("IsReason03"); }
		}

		public bool IsReason04
		{
			get { return m_IsReason04; }
			set { m_IsReason04 = value; OnPropertyChanged("IsReason04"); }
		}

		public bool IsReason05
		{
			get { return m_IsReason05; }
			set { m_IsReason05 = value; OnPropertyChanged("IsReason05"); }
		}

		public bool IsReason06
		{
			get { return m_IsReason06; }
			set { m_IsReason06 = value; OnPropertyChanged("IsReason06"); }
		}

		public bool IsReason07
		{
			get { return m_IsReason07; }
			set { m_IsReason07 = value; OnPropertyChanged("IsReason07"); }
		}

		public string OtherReason
		{
			get { return m_OtherReason; }
			set { m_OtherReason = value; OnPropertyChanged("OtherReason"); }
		}

		/// <summary>
		/// 取消UI命令
		/// </summary>
		public RoutedUICommand CancelCommand { get; private set; }

		/// <summary>
		/// 确认UI命令
		/// </summary>
		public RoutedUICommand ConfirmCommand { get; private set; }

		/// <summary>
		/// The commands carry no logic of their own; they only act where a CommandBinding exists,
		/// which MainWindow adds.
		/// </summary>
		public MainViewModel()
		{
			CancelCommand = new RoutedUICommand();
			ConfirmCommand = new RoutedUICommand();
		}
	}
}
