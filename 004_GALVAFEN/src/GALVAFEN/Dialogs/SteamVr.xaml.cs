/*
 * Shows a setup guide image chosen by language: the first asset when Settings.Default.Language is
 * "zh_CN", otherwise the second, both loaded by pack URI from the application resources. Dragging
 * anywhere in the window moves it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace GALVAFEN.Dialogs
{
	/// <summary>
	/// SteamVr.xaml 的交互逻辑
	/// </summary>
	public partial class SteamVr : Window
	{
		public SteamVr()
		{
			InitializeComponent();
			if (Properties.Settings.Default.Language == "zh_CN")
			{
				SteamVRSteup.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/SteamVRSteup.png"));
			}
			else
			{
				SteamVRSteup.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Assets/SteamVRSteup1.png"));
			}
		}
		private void OnCloseBtnClicked(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void OnMouseMoveWindow(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				DragMove();
			}
		}

	}
}
