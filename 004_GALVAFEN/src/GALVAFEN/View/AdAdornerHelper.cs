using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GALVAFEN.CoreFiles;
using GALVAFEN.DataRecords;
using GALVAFEN.DataRecords.SaveInfo;
using ValrevioWpfCommon;

namespace GALVAFEN.View
{
    /// <summary>
    /// Shows the advert that CommonHelper.ShowAd chose over the main window: its cached picture opens
    /// the jump address, the close button removes it, and "don't show again" adds its id to the list
    /// that ShowAd skips. Each showing is written as an AdStatistics record.
    /// </summary>
    public static class AdAdornerHelper
    {
        private static AdAdorner m_Adorner;

        public static string NotTipFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CommonHelper.ExeName, "NotTip");

        public static void ShowHideAdorner(bool show, string jumpUrl, string id)
        {
            var panel = FirstPanel(TheApp.TheMainWindow);
            var layer = panel == null ? null : AdornerLayer.GetAdornerLayer(panel);
            if (layer == null)
            {
                return;
            }
            if (m_Adorner != null)
            {
                layer.Remove(m_Adorner);
                m_Adorner = null;
            }
            if (show)
            {
                m_Adorner = new AdAdorner(panel, jumpUrl, id);
                layer.Add(m_Adorner);
            }
        }

        private static Panel FirstPanel(DependencyObject container)
        {
            while (container != null && VisualTreeHelper.GetChildrenCount(container) > 0)
            {
                container = VisualTreeHelper.GetChild(container, 0);
                if (container is Panel panel)
                {
                    return panel;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the id to NotTip/nottipid.txt, whose ids are separated by '-'.
        /// </summary>
        public static void AddNotTipId(string id)
        {
            Directory.CreateDirectory(NotTipFolder);
            string file = Path.Combine(NotTipFolder, "nottipid.txt");
            string ids = File.Exists(file) ? File.ReadAllText(file) : "";
            File.WriteAllText(file, string.IsNullOrEmpty(ids) ? id : ids + "-" + id);
        }

        private class AdAdorner : Adorner
        {
            private readonly Grid m_Content = new Grid { Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)) };
            private readonly AdStatistics m_Record = AdStatistics.CreateAdStatisticsInstance();

            public AdAdorner(UIElement adornedElement, string jumpUrl, string id) : base(adornedElement)
            {
                var picture = new Image { Stretch = Stretch.Uniform, MaxWidth = 600, MaxHeight = 400, Cursor = System.Windows.Input.Cursors.Hand };
                string file = Path.Combine(NotTipFolder, id + ".jpg");
                if (File.Exists(file))
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(file);
                    bitmap.EndInit();
                    picture.Source = bitmap;
                }
                picture.MouseLeftButtonUp += (s, e) =>
                {
                    m_Record.isclickurl = 1;
                    TheApp.ProcessStart(jumpUrl);
                };
                var notAgain = new CheckBox { Content = Application.Current.TryFindResource("StrNotAgain"), Foreground = Brushes.White };
                var close = new Button { Content = "×", Width = 28, HorizontalAlignment = HorizontalAlignment.Right };
                close.Click += (s, e) =>
                {
                    m_Record.closetime = CommonFun.GetNowFullString();
                    if (notAgain.IsChecked == true)
                    {
                        m_Record.notshow = 1;
                        AddNotTipId(id);
                    }
                    DataStatistics.Instance.SaveBase(m_Record);
                    ShowHideAdorner(false, null, null);
                };
                var box = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                box.Children.Add(close);
                box.Children.Add(picture);
                box.Children.Add(notAgain);
                m_Content.Children.Add(box);
                AddVisualChild(m_Content);
            }

            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index) => m_Content;

            protected override Size MeasureOverride(Size constraint)
            {
                m_Content.Measure(AdornedElement.RenderSize);
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                m_Content.Arrange(new Rect(AdornedElement.RenderSize));
                return finalSize;
            }
        }
    }
}
