/*
 * Picks a language resource dictionary from the current thread culture at startup. It then moves
 * that dictionary to the end of the application's merged dictionaries, so its entries win over
 * earlier dictionaries that use the same keys.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace UninstallSurvey
{
	/// <summary>
	/// App.xaml 的交互逻辑
	/// </summary>
	public partial class App : Application
	{
		private void App_OnStartup(object sender, StartupEventArgs e)
		{
			UpdateLanguage();
		}

		public static void UpdateLanguage()
		{
			string requestedLanguage;
			// A culture name that contains "zh-cn" once lowered, such as "zh-CN", selects Chinese;
			// every other culture selects English.
			if (Thread.CurrentThread.CurrentCulture.Name.ToLower().Contains("zh-cn"))
			{
				requestedLanguage = @"Language\Chinese.xaml";
			}
			else
			{
				requestedLanguage = @"Language\English.xaml";
			}

			List<ResourceDictionary> mergedDictionaries = new List<ResourceDictionary>();
			foreach (ResourceDictionary dct in Current.Resources.MergedDictionaries)
			{
				mergedDictionaries.Add(dct);
			}

			//查找需要替换的语言包
			var originalLanguage = mergedDictionaries.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedLanguage));

			//假如没有找到，则添加默认资源库（中文）
			if (originalLanguage == null)
			{
				requestedLanguage = @"Language\Chinese.xaml";
				originalLanguage = mergedDictionaries.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedLanguage));
			}

			// Removing the same instance and adding it back moves it to the end; if neither file
			// is already merged, nothing changes.
			if (originalLanguage != null)
			{
				Current.Resources.MergedDictionaries.Remove(originalLanguage);
				Current.Resources.MergedDictionaries.Add(originalLanguage);
			}
		}
	}
}
