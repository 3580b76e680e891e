/*
 * Status panel that takes the shared SonicDeviceStatusViewModel.Instance as its DataContext once
 * its XAML has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using GALVAFEN.ViewModel;

namespace GALVAFEN.ControlElement
{
    /// <summary>
    /// SonicDevStatusControl.xaml 的交互逻辑
    /// </summary>
    public partial class SonicDevStatusControl : UserControl
    {
        public SonicDevStatusControl()
        {
            this.InitializeComponent();
            
            DataContext = SonicDeviceStatusViewModel.Instance;
        }
    }
}
