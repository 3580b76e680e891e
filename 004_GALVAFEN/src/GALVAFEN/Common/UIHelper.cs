/*
 * Searches a WPF visual tree depth first for a named element of a given type.
 */
using System.Windows;
using System.Windows.Media;

namespace GALVAFEN.Common
{
    public static class UIHelper
    {
        /// <summary>
        /// The first element of type T named childName below parent in the visual tree, or null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            // Each child is tested before its own subtree, so an earlier child's deep match wins
            // over a later sibling; parent itself is never tested.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found && (child as FrameworkElement)?.Name == childName)
                {
                    return found;
                }
                var deeper = FindChild<T>(child, childName);
                if (deeper != null)
                {
                    return deeper;
                }
            }
            return null;
        }
    }
}
