// Replacement chart toolkit: ColumnSeries, one column per item, heights scaled to the largest value on a value axis from 0, category labels below.
namespace System.Windows.Controls.DataVisualization.Charting
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Every series here fills with the first palette brush, whereas the toolkit's Chart gives each
    /// series the next style from its palette.
    /// </summary>
    public class ColumnSeries : DataPointSeries
    {
        protected override void OnRender(DrawingContext dc)
        {
            List<KeyValuePair<string, double>> points = Points();
            double width = RenderSize.Width, height = RenderSize.Height;
            if (points.Count == 0 || width <= 0 || height <= 0) return;

            double max = 0;
            foreach (KeyValuePair<string, double> point in points) max = Math.Max(max, point.Value);
            if (max <= 0) max = 1;

            double axisLeft = 40, labelHeight = 20, top = 16;
            double plotHeight = Math.Max(0, height - labelHeight - top);
            double plotWidth = Math.Max(0, width - axisLeft - 4);
            Pen axisPen = new Pen(Brushes.Gray, 1);
            dc.DrawLine(axisPen, new Point(axisLeft, top), new Point(axisLeft, top + plotHeight));
            dc.DrawLine(axisPen, new Point(axisLeft, top + plotHeight), new Point(axisLeft + plotWidth, top + plotHeight));
            for (int tick = 0; tick <= 4; tick++)
            {
                double y = top + plotHeight - plotHeight * tick / 4;
                FormattedText tickText = Text((max * tick / 4).ToString("0.##", CultureInfo.CurrentCulture), 10);
                dc.DrawText(tickText, new Point(Math.Max(0, axisLeft - tickText.Width - 4), y - tickText.Height / 2));
            }

            double slot = plotWidth / points.Count;
            Brush fill = Palette[0];
            for (int i = 0; i < points.Count; i++)
            {
                // Negative values become zero-height columns here, whereas the toolkit's
                // ColumnSeries draws them below zero on an axis that extends into negatives.
                double value = Math.Max(0, points[i].Value);
                double barHeight = plotHeight * value / max;
                double x = axisLeft + slot * i + slot * 0.15;
                dc.DrawRectangle(fill, null, new Rect(x, top + plotHeight - barHeight, slot * 0.7, barHeight));

                FormattedText valueText = Text(points[i].Value.ToString("0.##", CultureInfo.CurrentCulture), 10);
                dc.DrawText(valueText, new Point(x + (slot * 0.7 - valueText.Width) / 2, top + plotHeight - barHeight - valueText.Height));
                FormattedText label = Text(points[i].Key, 10);
                label.MaxTextWidth = Math.Max(1, slot);
                label.Trimming = TextTrimming.CharacterEllipsis;
                label.MaxLineCount = 1;
                dc.DrawText(label, new Point(axisLeft + slot * i + Math.Max(0, (slot - label.Width) / 2), top + plotHeight + 2));
            }
        }
    }
}
