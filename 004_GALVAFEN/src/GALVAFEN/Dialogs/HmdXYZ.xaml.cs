/*
 * Headset origin dialog: the constructor gives three spinners their coordinate axes and defaults,
 * and the calibrate button passes the three biaogao spinner values to
 * ValrevioDevice.SetHeadOriginPosition.
 */
using OBTAVEX;
using System.Windows;
using System.Windows.Input;

namespace GALVAFEN.Dialogs
{
	/// <summary>
	/// HmdXYZ.xaml 的交互逻辑
	/// </summary>
	public partial class HmdXYZ : Window
	{
		public HmdXYZ()
		{
			InitializeComponent();
			// x1, y2 and z3 get CoordinateType 1, 2 and 3 and start at 0, 0.09 and 0.08; the
			// values sent on calibrate come from the separate biaogao spinners.
			x1.CoordinateType = 1;
			y2.CoordinateType = 2;
			z3.CoordinateType = 3;
			x1.Value = 0;
			y2.Value = 0.09;
			z3.Value = 0.08;
		}

		private void OnMouseMoveWindow(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				DragMove();
			}
		}

		private void GoBackBtn_Copy_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void BtnBiaogao_Click(object sender, RoutedEventArgs e)
		{
			ValrevioDevice.SetHeadOriginPosition(this.biaogaoX.Value, this.biaogaoY.Value, this.biaogaoZ.Value);
		}
	}
}
