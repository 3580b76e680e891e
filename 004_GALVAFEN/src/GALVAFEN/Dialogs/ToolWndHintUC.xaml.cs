/*
 * Shows one hint's text and a next button whose caption and visibility come from the constructor;
 * clicking the button raises nextHintEvent so the host can move to the next hint.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALVAFEN.Dialogs
{
	/// <summary>
	/// ToolWndHintUC.xaml 的交互逻辑
	/// </summary>
	public partial class ToolWndHintUC : UserControl
	{
		public delegate void NextHintDelegate();
		public event NextHintDelegate nextHintEvent;
		public ToolWndHintUC(string xh, string content, string btncontent, Visibility vis = Visibility.Visible, int width = 300, int height = 100)
		{
			InitializeComponent();
			this.Width = width;
			this.Height = height;
			this.tb_nr.Text = content;
			this.btn_next.Visibility = vis;
			this.btn_next.Content = btncontent;
		}

		private void btn_next_Click(object sender, RoutedEventArgs e)
		{
			nextHintEvent();
		}
	}
}
