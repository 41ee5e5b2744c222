/*
 * Paints a 60-pixel schedule grid in OnRender: a gradient column down the left edge, a gradient
 * band along the top, and black lines over the whole area. The brushes are built once in the
 * constructor and reused on every render. Each size change redraws the grid using the current
 * RenderSize.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FControls
{
    public class CDrawingPanel : Control
    {
        /// <summary>
        /// Loop counter shared by both grid-line loops in OnRender, reset at the start of each
        /// loop.
        /// </summary>
        private int i;
        static CDrawingPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CDrawingPanel), new FrameworkPropertyMetadata(typeof(CDrawingPanel)));
        }

        private Size mySize = Size.Empty;
        private LinearGradientBrush lgbDate = new LinearGradientBrush();
        private LinearGradientBrush lgbTime = new LinearGradientBrush();
        public CDrawingPanel()
        {
            lgbDate.StartPoint = new Point(0, 0);
            // The top band fades downward, and its last two stop offsets are swapped relative to
            // the left column's brush.
            lgbDate.EndPoint = new Point(0, 1);
            lgbDate.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFFFFFFF"), 0d));
            lgbDate.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFC4DDFF"), 0.987d));
            lgbDate.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFDEECFF"), 0.535d));

            lgbTime.StartPoint = new Point(0, 0);
            lgbTime.EndPoint = new Point(1, 0);
            lgbTime.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFFFFFFF"), 0d));
            lgbTime.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFC4DDFF"), 0.535d));
            lgbTime.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFDEECFF"), 0.987d));

        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Forces OnRender to run again so the grid matches the new size.
            this.InvalidateVisual();
        }
        protected override void OnRender(DrawingContext g)
        {
            base.OnRender(g);
            mySize = this.RenderSize;
            g.DrawRectangle(lgbTime, new Pen(), new Rect(0, 0, 60, mySize.Height));
            g.DrawRectangle(lgbDate, new Pen(), new Rect(60, 0, mySize.Width, 60));

            // Vertical lines every 60 pixels up to the width: a width of 200 gives lines at 0, 60,
            // 120 and 180.
            for (i = 0; i <= mySize.Width; i += 60)
                g.DrawLine(new Pen(Brushes.Black, 1), new Point(i, 0), new Point(i, mySize.Height));

            // Splits the top band into two 30-pixel rows to the right of the left column.
            g.DrawLine(new Pen(Brushes.Black, 1), new Point(60, 30), new Point(mySize.Width, 30));
            g.DrawLine(new Pen(Brushes.Black, 1), new Point(60, 60), new Point(mySize.Width, 60));

            for (i = 0; i <= mySize.Height; i += 60)
                g.DrawLine(new Pen(Brushes.Black, 1), new Point(0, i), new Point(mySize.Width, i));


        }
    }
}
