using System.Windows;
using System.Windows.Controls;

namespace RenvoLor.Charts.DragAdorners
{
    /// <summary>
    /// The container of an item of DesignerItemsControl; its theme places a ResizeChrome around the
    /// content.
    /// </summary>
    public class DesignerItem : ContentControl
    {
        static DesignerItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignerItem), new FrameworkPropertyMetadata(typeof(DesignerItem)));
        }
    }
}
