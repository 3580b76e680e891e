/*
 * User control whose code-behind does nothing beyond loading the content declared in its XAML.
 */
using System.Windows.Controls;

namespace GALVAFEN.Controls
{
    /// <summary>
    /// QrCodeUc1.xaml 的交互逻辑
    /// </summary>
    public partial class QrCodeUc1 : UserControl
    {
        public QrCodeUc1()
        {
            InitializeComponent();
        }
    }
}
