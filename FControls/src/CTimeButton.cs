/*
 * Draws a vertical hour ruler with a gray line every 60 units. Each 60-unit row shows an hour
 * number, starting at StartTime, with a small label above it. StartTime and TimeFormat are
 * dependency properties flagged AffectsRender, so changing either repaints the control. The
 * bNoDraw and bStartRender fields must allow drawing first. TimeFormat true gives 24-hour numbers
 * labelled "00", and false gives 12-hour numbers labelled am or pm.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FControls
{
    #region CanvasTime
    public class CTimeButton : Label
    {
        int i, j;
        public bool bNoDraw;
        public int StartTime
        {
            get { return (int)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }
        /// <summary>
        /// StartTime defaults to 0, the first hour drawn at the top row.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty =
       DependencyProperty.Register("StartTime",
       typeof(int), typeof(CTimeButton),
           new FrameworkPropertyMetadata((int)0, FrameworkPropertyMetadataOptions.AffectsRender));
        Size mySize = Size.Empty;
        LinearGradientBrush lgbDate = new LinearGradientBrush();
        LinearGradientBrush lgbTime = new LinearGradientBrush();
        public bool TimeFormat
        {
            get { return (bool)GetValue(TimeFormatProperty); }
            set { SetValue(TimeFormatProperty, value); }
        }
        /// <summary>
        /// Defaults to true, the 24-hour layout.
        /// </summary>
        public static readonly DependencyProperty TimeFormatProperty =
       DependencyProperty.Register("TimeFormat",
       typeof(bool), typeof(CTimeButton),
           new FrameworkPropertyMetadata((bool)true, FrameworkPropertyMetadataOptions.AffectsRender));
        public bool bStartRender;
        
        public CTimeButton()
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
            // Drawing needs bNoDraw false and bStartRender true; either flag alone suppresses
            // everything drawn below.
            if (bNoDraw || !bStartRender)
                return;
            mySize = RenderSize;
            for (i = 60; i < mySize.Height; i += 60)
            {
                g.DrawLine(new Pen(Brushes.Gray, 0.6), new Point(0, i), new Point(mySize.Width, i));
            }

            if (TimeFormat)
            {
                // Rows stop at the bottom edge or after hour 23. With StartTime 8 and height 300,
                // hours 08 to 12 are drawn at y = 0 to 240.
                for (i = 0, j = StartTime; i < mySize.Height && j < 24; j++, i += 60)
                {
                    g.DrawText(new FormattedText("00", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), 12.0, Brushes.Black), new Point(44, i));

                    // Hours below 10 get a leading zero, so 7 shows as "07".
                    g.DrawText(new FormattedText((j < 10 ? "0" : "") + j.ToString(), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), 20, Brushes.Black), new Point(20, i + 20));
                }
            }

            else
            {
                for (i = 0, j = StartTime; i < mySize.Height && j < 24; j++, i += 60)
                {
                    // Hours 0 to 11 are labelled am and hours 12 to 23 are labelled pm.
                    g.DrawText(new FormattedText((j-12) < 0 ? "am" : "pm", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), 12.0, Brushes.Black), new Point(41, i));

                    // The first term pads hours 0 to 9, and the second pads hours 13 to 21, whose
                    // 12-hour value is a single digit. Traced: 5 gives "05", 12 gives "12", 15
                    // gives "03" and 22 gives "10".
                    g.DrawText(new FormattedText((j < 10 ? "0" : "") + ((j - 12) > 0 && (j - 12) < 10 ? "0" : "") + (j > 12 ? j - 12 : j).ToString(), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), 20, Brushes.Black), new Point(20, i + 20));
                }
            }
            
        }
    }
    #endregion
}
