// Stand-in for Steema.TeeChart.WPF, a commercial chart control that no registry serves. It holds only the
// types and members RenvoLor uses and draws the series plainly: one polyline per series over the range
// of the points, and a legend row with a coloured symbol per series.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Steema.TeeChart.WPF.Styles;

namespace Steema.TeeChart.WPF
{
    public class LegendItem
    {
        /// <summary>
        /// Where the item's symbol was last drawn.
        /// </summary>
        public Rect SymbolRectangle { get; set; }
    }

    public class Legend
    {
        public List<LegendItem> Items { get; } = new List<LegendItem>();
    }

    public class TChart : FrameworkElement
    {
        const double LegendHeight = 20;
        const double SymbolSize = 10;
        static readonly Brush[] Colors = { Brushes.Red, Brushes.Blue, Brushes.Green, Brushes.Orange, Brushes.Purple, Brushes.Teal, Brushes.Brown, Brushes.Magenta };

        public Legend Legend { get; } = new Legend();

        public List<Line> Series { get; } = new List<Line>();

        /// <summary>
        /// Draws the chart again after its series changed.
        /// </summary>
        public void Refresh()
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            var area = new Rect(0, LegendHeight, ActualWidth, System.Math.Max(0, ActualHeight - LegendHeight));
            dc.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), area);
            Legend.Items.Clear();
            double left = 4;
            for (int i = 0; i < Series.Count; i++)
            {
                var brush = Colors[i % Colors.Length];
                var symbol = new Rect(left, (LegendHeight - SymbolSize) / 2, SymbolSize, SymbolSize);
                dc.DrawRectangle(brush, null, symbol);
                var text = new FormattedText(Series[i].Title ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 11, Brushes.Black, 1.0);
                dc.DrawText(text, new Point(symbol.Right + 2, 2));
                Legend.Items.Add(new LegendItem { SymbolRectangle = symbol });
                left = symbol.Right + text.Width + 10;
            }
            var points = Series.SelectMany(s => s.Points).ToList();
            if (points.Count < 2 || area.Width <= 0 || area.Height <= 0)
            {
                return;
            }
            double minX = points.Min(p => p.X), maxX = points.Max(p => p.X);
            double minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y);
            double spanX = maxX > minX ? maxX - minX : 1, spanY = maxY > minY ? maxY - minY : 1;
            for (int i = 0; i < Series.Count; i++)
            {
                var pen = new Pen(Colors[i % Colors.Length], 1.5);
                Point? last = null;
                foreach (var p in Series[i].Points)
                {
                    var q = new Point(area.Left + (p.X - minX) / spanX * area.Width, area.Bottom - (p.Y - minY) / spanY * area.Height);
                    if (last.HasValue)
                    {
                        dc.DrawLine(pen, last.Value, q);
                    }
                    last = q;
                }
            }
        }
    }
}

namespace Steema.TeeChart.WPF.Styles
{
    /// <summary>
    /// A line series.
    /// </summary>
    public class Line
    {
        public string Title { get; set; }

        public List<Point> Points { get; } = new List<Point>();

        public void Add(double x, double y)
        {
            Points.Add(new Point(x, y));
        }
    }
}
