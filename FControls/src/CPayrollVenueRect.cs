/*
 * Draws a rounded rectangle shape whose corner radii are dependency properties. The shape
 * stretches to fill its layout slot and keeps a short type code that is set only by the
 * constructor. TTip reads and writes the tooltip as a string.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FControls
{
    /// <summary>
    /// A rounded rectangle of the payroll venue bar for one span of the given type; TTip is its
    /// tooltip text.
    /// </summary>
    public class CPayrollVenueRect : Shape
    {
        /// <summary>
        /// AffectsRender makes a changed radius redraw the shape. The default of 0 gives square
        /// corners.
        /// </summary>
        public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register("RadiusX", typeof(double), typeof(CPayrollVenueRect),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register("RadiusY", typeof(double), typeof(CPayrollVenueRect),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Stretch.Fill scales the defining geometry to the arranged size, so the rectangle always
        /// fills its slot.
        /// </summary>
        public CPayrollVenueRect(short iType)
        {
            Type = iType;
            Stretch = Stretch.Fill;
        }

        public short Type { get; private set; }

        public string TTip
        {
            // Returns null whenever the tooltip holds something other than a string.
            get { return ToolTip as string; }
            set { ToolTip = value; }
        }

        public double RadiusX
        {
            get { return (double)GetValue(RadiusXProperty); }
            set { SetValue(RadiusXProperty, value); }
        }

        public double RadiusY
        {
            get { return (double)GetValue(RadiusYProperty); }
            set { SetValue(RadiusYProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            // Clamping each side to at least 1 keeps the geometry non-empty before layout, while
            // ActualWidth and ActualHeight are still 0.
            get { return new RectangleGeometry(new Rect(0, 0, Math.Max(ActualWidth, 1), Math.Max(ActualHeight, 1)), RadiusX, RadiusY); }
        }
    }
}
