/*
 * ItemsControl that wraps each item in a new DesignerItem, and uses an item directly when it
 * already is a DesignerItem.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenvoLor.Charts.DragAdorners
{
    public class DesignerItemsControl : ItemsControl
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DesignerItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is DesignerItem;
        }
    }
}
