namespace GALVAFEN.Properties
{


	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
	internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
	{

		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

		public static Settings Default
		{
			get
			{
				return defaultInstance;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("zh_CN")]
		public string Language
		{
			get
			{
				return ((string)(this["Language"]));
			}
			set
			{
				this["Language"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("AndroidDevice")]
		public global::GALVAFEN.DeviceType DeviceCurrentType
		{
			get
			{
				return ((global::GALVAFEN.DeviceType)(this["DeviceCurrentType"]));
			}
			set
			{
				this["DeviceCurrentType"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public int DeviceTypeLevel3
		{
			get
			{
				return ((int)(this["DeviceTypeLevel3"]));
			}
			set
			{
				this["DeviceTypeLevel3"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public int RenderIndex
		{
			get
			{
				return ((int)(this["RenderIndex"]));
			}
			set
			{
				this["RenderIndex"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("-1")]
		public int RenderIndexTwo
		{
			get
			{
				return ((int)(this["RenderIndexTwo"]));
			}
			set
			{
				this["RenderIndexTwo"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("30")]
		public int bitrate
		{
			get
			{
				return ((int)(this["bitrate"]));
			}
			set
			{
				this["bitrate"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool SetAudio
		{
			get
			{
				return ((bool)(this["SetAudio"]));
			}
			set
			{
				this["SetAudio"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool FirstClose
		{
			get
			{
				return ((bool)(this["FirstClose"]));
			}
			set
			{
				this["FirstClose"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string AppCloseType
		{
			get
			{
				return ((string)(this["AppCloseType"]));
			}
			set
			{
				this["AppCloseType"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string IgnoreVersion
		{
			get
			{
				return ((string)(this["IgnoreVersion"]));
			}
			set
			{
				this["IgnoreVersion"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool FAQSignButton
		{
			get
			{
				return ((bool)(this["FAQSignButton"]));
			}
			set
			{
				this["FAQSignButton"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool ToolSignButton
		{
			get
			{
				return ((bool)(this["ToolSignButton"]));
			}
			set
			{
				this["ToolSignButton"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool FirmwareSignButton
		{
			get
			{
				return ((bool)(this["FirmwareSignButton"]));
			}
			set
			{
				this["FirmwareSignButton"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool YunJiaSuTip
		{
			get
			{
				return ((bool)(this["YunJiaSuTip"]));
			}
			set
			{
				this["YunJiaSuTip"] = value;
			}
		}
	}
}
