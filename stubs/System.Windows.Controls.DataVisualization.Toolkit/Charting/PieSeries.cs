// Replacement chart toolkit: PieSeries, one slice per item sized by its share of the total, with a legend of categories and values.
namespace System.Windows.Controls.DataVisualization.Charting
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;

    public class PieSeries : DataPointSeries
    {
        protected override void OnRender(DrawingContext dc)
        {
            List<KeyValuePair<string, double>> points = Points();
            double width = RenderSize.Width, height = RenderSize.Height;
            if (points.Count == 0 || width <= 0 || height <= 0) return;

            double total = 0;
            foreach (KeyValuePair<string, double> point in points) total += Math.Max(0, point.Value);

            // The legend is drawn by the series itself, below the pie, whereas the toolkit's
            // PieSeries puts one entry per slice into the Chart's legend.
            double legendHeight = points.Count * 16 + 4;
            double radius = Math.Max(0, Math.Min(width, height - legendHeight) / 2 - 4);
            Point centre = new Point(width / 2, radius + 4);
            double angle = -90;
            for (int i = 0; i < points.Count; i++)
            {
                Brush fill = Palette[i % Palette.Length];
                double value = Math.Max(0, points[i].Value);
                if (total > 0 && value > 0 && radius > 0)
                {
                    double sweep = 360 * value / total;
                    if (sweep >= 360)
                        dc.DrawEllipse(fill, null, centre, radius, radius);
                    else
                        dc.DrawGeometry(fill, new Pen(Brushes.White, 1), Slice(centre, radius, angle, sweep));
                    angle += sweep;
                }

                double y = centre.Y + radius + 8 + i * 16;
                dc.DrawRectangle(fill, null, new Rect(4, y + 3, 10, 10));
                dc.DrawText(Text(points[i].Key + ": " + points[i].Value.ToString("0.##", CultureInfo.CurrentCulture), 11), new Point(18, y));
            }
        }

        private static Geometry Slice(Point centre, double radius, double startAngle, double sweep)
        {
            Point start = OnCircle(centre, radius, startAngle);
            Point end = OnCircle(centre, radius, startAngle + sweep);
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(centre, true, true);
                ctx.LineTo(start, false, false);
                ctx.ArcTo(end, new Size(radius, radius), 0, sweep > 180, SweepDirection.Clockwise, false, false);
            }
            geometry.Freeze();
            return geometry;
        }

        private static Point OnCircle(Point centre, double radius, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(centre.X + radius * Math.Cos(radians), centre.Y + radius * Math.Sin(radians));
        }
    }
}
