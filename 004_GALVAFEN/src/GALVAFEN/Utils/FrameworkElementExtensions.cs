/*
 * Extension method that walks up the WPF visual tree from an element, returning the nearest
 * ancestor of type T, or null if the root is reached first.
 */
using System.Windows;
using System.Windows.Media;

namespace GALVAFEN.Utils
{
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// 递归向上查找父级元素
        /// </summary>
        public static T FindParent<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(element);
            if (parent == null) return null;

            if (parent is T) return parent as T;

            // Recurses one level per call, starting from the parent, so the element itself is
            // never returned even when it is a T.
            return FindParent<T>(parent);
        }
    }
}
