/*
 * Chrome control that points its default style key at its own type, so WPF applies a ResizeChrome
 * style.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenvoLor.Charts.DragAdorners.Adorners
{
    public class ResizeChrome : Control
    {
        static ResizeChrome()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizeChrome), new FrameworkPropertyMetadata(typeof(ResizeChrome)));
        }

    }
}
