using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FControls
{
    #region Canvas
    public class CDrawingCanvas : Canvas
    {
        int i;
        Size mySize = Size.Empty;
        LinearGradientBrush lgbDate = new LinearGradientBrush();
        LinearGradientBrush lgbTime = new LinearGradientBrush();

        public CDrawingCanvas()
        {
            lgbDate.StartPoint = new Point(0, 0);
            lgbDate.EndPoint = new Point(0, 1);
            lgbDate.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFFFFFFF"), 0.0));
            lgbDate.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFC4DDFF"), 0.987));
            lgbDate.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFDEECFF"), 0.535));

            lgbTime.StartPoint = new Point(0, 0);
            lgbTime.EndPoint = new Point(1, 0);
            lgbTime.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFFFFFFF"), 0.0));
            lgbTime.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFC4DDFF"), 0.535));
            lgbTime.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFDEECFF"), 0.987));
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            InvalidateVisual();
        }
        protected override void OnRender(DrawingContext g)
        {
            base.OnRender(g);
            mySize = RenderSize;
            // Both loops start at 60, so no line is drawn along the left or top edge.
            for (i = 60; i < mySize.Width; i += 60)
            {
                g.DrawLine(new Pen(Brushes.Gray, 0.6), new Point(i, 0), new Point(i, mySize.Height));
            }
            for (i = 60; i < mySize.Height; i+=60)
            {
                g.DrawLine(new Pen(Brushes.Gray, 0.6), new Point(0, i), new Point(mySize.Width, i));
                g.DrawLine(new Pen(Brushes.Gray, 0.2), new Point(0, i - 30), new Point(mySize.Width, i - 30));
            }
            
            // After the loop, i is the first multiple of 60 not below the height. With height 240
            // the loop ends at i = 240, so this black line falls at y = 210, the half-step of the
            // last band.
            g.DrawLine(new Pen(Brushes.Black, 0.1), new Point(0, i - 30), new Point(mySize.Width, i - 30));
        }
    }
    #endregion
}
