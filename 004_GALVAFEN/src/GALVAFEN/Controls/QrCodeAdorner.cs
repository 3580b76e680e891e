/*
 * Places a QR code control in the adorner layer of an element, at a point that can be moved after
 * creation.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GALVAFEN.Controls
{
    /// <summary>
    /// Draws the QR code (QrCodeUc1) over the adorned panel, below the point it is given.
    /// </summary>
    public class QrCodeAdorner : Adorner
    {
        private readonly QrCodeUc1 m_QrCode = new QrCodeUc1();
        private Point m_Location;

        public QrCodeAdorner(UIElement adornedElement, Point relativeLocation) : base(adornedElement)
        {
            m_Location = relativeLocation;
            // Together with VisualChildrenCount and GetVisualChild, this makes the QR code part of
            // the visual tree, so it is measured, arranged and drawn.
            AddVisualChild(m_QrCode);
        }

        public void SetPosition(Point relativeLocation)
        {
            m_Location = relativeLocation;
            InvalidateArrange();
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => m_QrCode;

        protected override Size MeasureOverride(Size constraint)
        {
            m_QrCode.Measure(constraint);
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The code's top-left corner sits 30 units below the given point: a location of (100,
            // 50) puts it at (100, 80), at its desired size.
            m_QrCode.Arrange(new Rect(new Point(m_Location.X, m_Location.Y + 30), m_QrCode.DesiredSize));
            return finalSize;
        }
    }
}
