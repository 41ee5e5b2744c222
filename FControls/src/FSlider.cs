using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Reflection;


namespace FControls
{
    /// <summary>
    /// Slider that draws a number under each tick and can reformat its drag tooltip.
    /// </summary>
    [TemplatePart(Name = "Bd", Type = typeof(Border))]
    [TemplatePart(Name = "PART_ContentHost", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "RectMand", Type = typeof(Rectangle))]

    public class FSlider : Slider
    {
        #region 
        string _autoToolTipFormat;

        /// <summary>
        /// Gets or sets the format string used to display
        /// the auto-tooltip. The format string must include
        /// formatting like number formatting. Item "0" is the
        /// item being formatted (like "{0}" or "Date: {0:d}").
        /// If the format is null or empty, the original
        /// auto-tooltip string is not formatted.
        /// </summary>
        public string AutoToolTipFormat
        {
            get { return _autoToolTipFormat; }
            set { _autoToolTipFormat = value; }
        }
        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            base.OnThumbDragStarted(e);
            FormatAutoToolTipContent();
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            base.OnThumbDragDelta(e);
            FormatAutoToolTipContent();
        }

        private void FormatAutoToolTipContent()
        {
            if (!String.IsNullOrEmpty(AutoToolTipFormat) && AutoToolTip != null)
            {
                // The tooltip content is replaced in place with the formatted text, using
                // AutoToolTipFormat as a composite format string.
                AutoToolTip.Content = String.Format(
                    AutoToolTipFormat,
                    AutoToolTip.Content);
            }
        }

        private ToolTip _autoToolTip;

        // The Slider has an internal ToolTip instance called
        // AutoToolTip that it uses to show the auto-tooltip.
        // This property makes that internal ToolTip visible
        // to us (by using Reflection).
        private ToolTip AutoToolTip
        {
            get
            {
                if (_autoToolTip == null)
                {
                    // This reads Slider's non-public "_autoToolTip" field. If that field is
                    // missing, fi is null and GetValue throws. The result is null until Slider has
                    // created its tooltip, so the lookup is repeated until it succeeds.
                    FieldInfo fi = typeof(Slider).GetField(
                        "_autoToolTip",
                        BindingFlags.NonPublic | BindingFlags.Instance);

                    _autoToolTip = fi.GetValue(this) as ToolTip;
                }

                return _autoToolTip;
            }
        }
        #endregion

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            InvalidateVisual();
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            Size mySize = new Size(this.ActualWidth, this.ActualHeight);
            mySize = this.RenderSize;
            double max = this.Maximum, min = this.Minimum;
            Point pt1 = new Point(0, 0);
            Point pt2 = new Point(0, 0);

            FormattedText fText = null;

            // Number of tick gaps, for example (100 - 0) / 10 = 10, which gives 11 labels. A
            // TickFrequency of 0 makes this infinite.
            double interval = (this.Maximum - this.Minimum) / this.TickFrequency;
            double num = this.Minimum;
            for (int i = 0; !double.IsInfinity(interval) && i < interval + 1; i++)
            {

                fText = new FormattedText(
                    Math.Floor(num).ToString(),
                    System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight,
                    new Typeface("Verdana"),
                    7,
                    Brushes.Black);
              
                // The first label is aligned left, the middle labels are centred on their tick,
                // and the last label is aligned right so it ends at the edge. With a width of 200
                // and an interval of 10, label 5 is centred at x = 100.
                drawingContext.DrawText(fText, new Point(i * mySize.Width / interval - (i > 0 ? fText.Width / (i < interval ? 2 : 1) : 0), mySize.Height - 10));
                num = num + this.TickFrequency;
            }
            // The base slider is rendered after the labels, so it draws on top of them.
            base.OnRender(drawingContext);
        }
    }
}
