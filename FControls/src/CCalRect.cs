using System.Windows;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// One marked span of the bar calendar: the rectangle RECT, filled in the colour of its TYPE,
    /// with TTip as its tooltip.
    /// </summary>
    public class CCalRect : FrameworkElement
    {
        private static readonly Brush[] s_arrTypeBrushes = { Brushes.LightGreen, Brushes.LightSkyBlue, Brushes.Orange, Brushes.LightCoral, Brushes.Khaki };
        private Rect m_rect;

        public Rect RECT
        {
            get { return m_rect; }
            set { m_rect = value; InvalidateVisual(); }
        }

        public short TYPE { get; set; }

        public string TTip
        {
            get { return ToolTip as string; }
            set { ToolTip = value; }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush brFill = s_arrTypeBrushes[System.Math.Abs(TYPE) % s_arrTypeBrushes.Length];
            drawingContext.DrawRectangle(brFill, new Pen(Brushes.Gray, 0.5), m_rect);
        }
    }
}
