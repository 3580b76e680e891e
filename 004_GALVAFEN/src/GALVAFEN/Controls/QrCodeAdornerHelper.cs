/*
 * Attached property IsShowMask that shows or hides one QR code overlay in the main window's
 * adorner layer. Setting it to true measures the element's top-left corner relative to the main
 * window and places the overlay there, and setting it to false removes the overlay. A single
 * static adorner is shared by all elements. Turning the property on for a second element moves the
 * existing overlay instead of creating another, and clearing it on any element that had it set
 * removes the overlay.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections.Generic;
using GALVAFEN.CoreFiles;

namespace GALVAFEN.Controls
{
    public class QrCodeAdornerHelper
    {
        public static readonly DependencyProperty IsShowMaskProperty
            = DependencyProperty.RegisterAttached("IsShowMask", typeof(bool), typeof(QrCodeAdornerHelper), 
                                                  new PropertyMetadata(false, new PropertyChangedCallback(IsShowMaskPropertyChangedCallback)));
        private static QrCodeAdorner m_QrCodeAdorner;
        
        public static void SetIsShowMask(DependencyObject element, bool value)
        {
            element.SetValue(IsShowMaskProperty, value);
        }
        public static bool GetIsShowMask(DependencyObject element)
        {
            return (bool)element.GetValue(IsShowMaskProperty);
        }

        public static void IsShowMaskPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var targetElement = d as FrameworkElement;
            if (targetElement == null) return;

            var mainWindow = TheApp.TheMainWindow;
            if (mainWindow == null) return;
            
            // TransformToAncestor throws if the element is not inside the main window's visual
            // tree.
            Point relativeLocation = targetElement.TransformToAncestor(mainWindow).Transform(new Point(0, 0));

            DependencyObject container = mainWindow;
            // Follows only the first child at each level and stops at the first Panel, whose
            // adorner layer then hosts the overlay.
            while (VisualTreeHelper.GetChildrenCount(container) > 0)
            {
                container = VisualTreeHelper.GetChild(container, 0);

                if (container is Panel)
                    break;
            }

            var panel = container as Panel;
            var adornerLayer = AdornerLayer.GetAdornerLayer(panel);
            if (adornerLayer == null) return;

            if ((bool)e.NewValue)
            {
                if (m_QrCodeAdorner == null)
                {
                    m_QrCodeAdorner = new QrCodeAdorner(panel, relativeLocation);
                }
                else
                {
                    m_QrCodeAdorner.SetPosition(relativeLocation);
                }
                // Adds the adorner only when it has no visual parent, so setting true again does
                // not add it twice.
                if (VisualTreeHelper.GetParent(m_QrCodeAdorner) == null)
                {
                    adornerLayer.Add(m_QrCodeAdorner);
                }
            }
            else
            {
                if (m_QrCodeAdorner != null)
                {
                    adornerLayer.Remove(m_QrCodeAdorner);
                }
            }
        }
    }
}
