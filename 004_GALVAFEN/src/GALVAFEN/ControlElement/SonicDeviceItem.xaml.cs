/*
 * Device list item that shrinks two text blocks' fonts and shifts a tooltip panel under the en_US
 * language setting, and asks its view model to query the device version whenever the mouse enters.
 */
using GALVAFEN.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GALVAFEN.CoreFiles;

namespace GALVAFEN.ControlElement
{
    /// <summary>
    /// SonicDeviceItem.xaml 的交互逻辑
    /// </summary>
    public partial class SonicDeviceItem : UserControl
    {
        private SonicDeviceItemViewModel m_ViewModel;
        public SonicDeviceItem()
        {
            this.InitializeComponent();
            if (GALVAFEN.Properties.Settings.Default.Language == "en_US")
            {
                tbsbdl.FontSize = 11;
                tbgjbb.FontSize = 10;
                spTooltip.Margin = new Thickness(2, 9, 0, 0);
            }
        }

        private void UIElement_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // DataContext is read here only until a SonicDeviceItemViewModel is found, so a later
            // change of DataContext is not picked up.
            if (m_ViewModel == null)
            {
                m_ViewModel = this.DataContext as SonicDeviceItemViewModel;
            }

            if (m_ViewModel != null)
            {
                // Not awaited, so each mouse enter starts another query.
                m_ViewModel.QueryVersionAsync();
            }
        }
    }
}
