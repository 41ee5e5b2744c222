/*
 * A WPF shape that draws a straight arrow from (X1,Y1) to (X2,Y2). Both ends are pulled in 19
 * units and a fixed 10-unit head sits at the end point. Because the coordinate properties affect
 * measure and render, WPF rebuilds the outline through DefiningGeometry, which fills a frozen
 * StreamGeometry via DrawArrowGeometry. That method caches the full endpoints in From and To, and
 * OnRender reads them to place an optional midpoint circle when ShowBubble is set. Other helpers
 * draw a head sized by HeadWidth and HeadHeight, or an elbowed two-segment connector.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace FControls
{
    [Serializable]
    public class CLineArrow : System.Windows.Shapes.Shape
    {
        /// <summary>
        /// Full, unshortened endpoints cached by the geometry builders; OnRender uses them for the
        /// bubble position, so they hold whatever the last geometry build stored.
        /// </summary>
        private System.Windows.Point From;
        private System.Windows.Point To;
        public CLineArrow() { this.ShowBubble = false; }

        public bool ShowBubble
        {
            get { return Convert.ToBoolean(this.GetValue(ShowBubbleProperty)); }

            set { this.SetValue(ShowBubbleProperty, value); }
        }

        // The DependencyProperty Definition for the X Coordinate of the Line 1
        public static readonly DependencyProperty X1Property = DependencyProperty.Register(
            "X1", typeof(double), typeof(CLineArrow), new FrameworkPropertyMetadata((double)0.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// LengthConverter lets XAML give this coordinate as a plain number or with a unit suffix
        /// such as "1in" or "2cm", converted to device-independent pixels.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        // CLR Property Wrapper for X1 coordinate
        public double X1
        {
            get { return (double)GetValue(X1Property); }
            set
            {
                SetValue(X1Property, value);
                System.Windows.Point f = this.From;
                f.X = value;
            }
        }

        // The DependencyProperty Definition for the Y Coordinate of the Line 1
        public static readonly DependencyProperty Y1Property = DependencyProperty.Register(
            "Y1", typeof(double), typeof(CLineArrow), new FrameworkPropertyMetadata((double)0.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        // CLR Property Wrapper for Y1 coordinate.
        public double Y1
        {
            get { return (double)GetValue(Y1Property); }
            set
            {
                SetValue(Y1Property, value);
                System.Windows.Point f = this.From;
                f.Y = value;
            }
        }

        // The DependencyProperty Definition for the X Coordinate of the Line 2
        public static readonly DependencyProperty X2Property = DependencyProperty.Register(
            "X2", typeof(double), typeof(CLineArrow), new FrameworkPropertyMetadata((double)0.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        // CLR Property Wrapper for X2 coordinate
        public double X2
        {
            get { return (double)GetValue(X2Property); }
            set
            {
                SetValue(X2Property, value);
                System.Windows.Point t = this.To;
                t.X = value;
            }
        }

        // The DependencyProperty Definition for the Y Coordinate of the Line 2
        public static readonly DependencyProperty Y2Property = DependencyProperty.Register(
            "Y2", typeof(double), typeof(CLineArrow), new FrameworkPropertyMetadata((double)0.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        // CLR Property Wrapper for Y2 coordinate.
        public double Y2
        {
            get { return (double)GetValue(Y2Property); }
            set
            {
                SetValue(Y2Property, value);
                System.Windows.Point t = this.To;
                t.Y = value;
            }
        }

        // The DependencyProperty Definition for the Width of the Arrow Head
        public static readonly DependencyProperty HeadWidthProperty = DependencyProperty.Register(
            "HeadWidth", typeof(double), typeof(CLineArrow), new FrameworkPropertyMetadata((double)0.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        //CLR Property Wrapper for Width of Arrow Head.
        public double HeadWidth
        {
            get { return (double)GetValue(HeadWidthProperty); }
            set { SetValue(HeadWidthProperty, value); }
        }

        // The DependencyProperty Definition for the Height of the Arrow Head
        public static readonly DependencyProperty HeadHeightProperty = DependencyProperty.Register(
            "HeadHeight", typeof(double), typeof(CLineArrow), new FrameworkPropertyMetadata((double)0.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        //CLR Property Wrapper for Height of Arrow Head.
        public double HeadHeight
        {
            get { return (double)GetValue(HeadHeightProperty); }
            set { SetValue(HeadHeightProperty, value); }
        }

        /// <summary>
        /// Registered without AffectsRender, so setting ShowBubble alone does not mark the shape
        /// for redraw; the circle appears or disappears on the next render pass.
        /// </summary>
        public static readonly DependencyProperty ShowBubbleProperty = DependencyProperty.Register(
              "ShowBubble", typeof(bool), typeof(CLineArrow), new FrameworkPropertyMetadata(false));
        // This property is used by WPF to define the way the shape is drawn.
        // You must always return a valid instance of the System.Media.Geometry object which is the path.
        protected override System.Windows.Media.Geometry DefiningGeometry
        {
            get
            {
                // Create a StreamGeometry to hold the path.
                System.Windows.Media.StreamGeometry geometry = new System.Windows.Media.StreamGeometry();
                // EvenOdd decides which parts of the self-overlapping head outline get painted
                // when a Fill is set.
                geometry.FillRule = System.Windows.Media.FillRule.EvenOdd;

                // Disposing the context closes it and commits the figures, which has to happen
                // before the geometry is frozen and returned.
                using (System.Windows.Media.StreamGeometryContext context = geometry.Open())
                {
                    DrawArrowGeometry(context);
                }

                // Freeze the geometry for performance benefits.
                geometry.Freeze();

                return geometry;
            }
        }

        //draws the arrow geometry
        private void InternalDrawArrowGeometry(System.Windows.Media.StreamGeometryContext context)
        {
            // theta is the direction from the end back toward the start. HeadWidth times (cos,
            // sin) steps back along the shaft and HeadHeight times (-sin, cos) steps sideways. For
            // (0,0) to (100,0) with HeadWidth 10 and HeadHeight 4, theta is pi, pt3 is (90,-4) and
            // pt4 is (90,4).
            double theta = Math.Atan2(Y1 - Y2, X1 - X2);
            double sint = Math.Sin(theta);
            double cost = Math.Cos(theta);

            System.Windows.Point pt1 = new System.Windows.Point(X1, Y1);
            System.Windows.Point pt2 = new System.Windows.Point(X2, Y2);

            System.Windows.Point pt3 = new System.Windows.Point(X2 + (HeadWidth * cost - HeadHeight * sint), Y2 + (HeadWidth * sint + HeadHeight * cost));
            System.Windows.Point pt4 = new System.Windows.Point(X2 + (HeadWidth * cost + HeadHeight * sint), Y2 - (HeadHeight * cost - HeadWidth * sint));

            // The shaft runs the full length with no pull-in. The path then goes out to one barb,
            // back to the tip, out to the other barb, and across to the first barb to close the
            // head triangle.
            context.BeginFigure(pt1, true, false);
            context.LineTo(pt2, true, true);
            context.LineTo(pt3, true, true);
            context.LineTo(pt2, true, true);
            context.LineTo(pt4, true, true);
            context.LineTo(pt3, true, true);
        }
        private void DrawArrowGeometry(System.Windows.Media.StreamGeometryContext context)
        {
            From = new System.Windows.Point(this.X1, this.Y1);
            To = new System.Windows.Point(this.X2, this.Y2);
            System.Windows.Point sPoint = From;
            System.Windows.Point ePoint = To;
            X1 = From.X;
            Y1 = From.Y;
            X2 = To.X;
            Y2 = To.Y;//重新设置
            double k;
            // A vertical line has no finite slope, so k is forced to 1 here. Its 19-unit pull-back
            // is then set straight along the Y axis after the general case below.
            if (X2 == X1)
                k = 1;
            else
                k = ((double)Y2 - (double)Y1) / ((double)X2 - (double)X1);
            // Each end moves 19 units along the line toward the other, since 1/sqrt(1+k*k) and
            // k/sqrt(1+k*k) are the unit direction. For (0,0) to (30,40), k is 4/3 and the root is
            // 5/3, so the offsets are 11.4 and 15.2. sPoint becomes (11.4,15.2) and ePoint becomes
            // (18.6,24.8). Right-to-left lines take the else branch and subtract instead.
            if (sPoint.X < ePoint.X)
            {
                sPoint.X = X1 + 19 / Math.Sqrt(1 + k * k);
                sPoint.Y = Y1 + 19 * k / Math.Sqrt(1 + k * k);

                ePoint.X = X2 - 19 / Math.Sqrt(1 + k * k);
                ePoint.Y = Y2 - 19 * k / Math.Sqrt(1 + k * k);
            }
            else
            {
                sPoint.X = X1 - 19 / Math.Sqrt(1 + k * k);
                sPoint.Y = Y1 - 19 * k / Math.Sqrt(1 + k * k);

                ePoint.X = X2 + 19 / Math.Sqrt(1 + k * k);
                ePoint.Y = Y2 + 19 * k / Math.Sqrt(1 + k * k);
            }
            // Math.Sign picks the direction along Y. When Y1 also equals Y2 the sign is 0, so both
            // points stay at (X1,Y1).
            if (X2 == X1)
            {
                sPoint = new System.Windows.Point(X1, Y1 + 19 * Math.Sign(Y2 - Y1));
                ePoint = new System.Windows.Point(X2, Y2 - 19 * Math.Sign(Y2 - Y1));
            }
            double sint, cost;
            // theta1 fixes the head at 10 units long and 5 units to each side of the shaft,
            // independent of HeadWidth and HeadHeight. For a shaft ending at (100,0) and coming
            // from the left, pt3 is (90,-5) and pt4 is (90,5).
            double theta1 = 10, theta = Math.Atan2(sPoint.Y - ePoint.Y, sPoint.X - ePoint.X);
            cost = Math.Cos(theta);
            sint = Math.Sin(theta);
            var pt3 = new System.Windows.Point(ePoint.X + (theta1 * cost - theta1 / 2 * sint), ePoint.Y + (theta1 * sint + theta1 / 2 * cost));
            var pt4 = new System.Windows.Point(ePoint.X + (theta1 * cost + theta1 / 2 * sint), ePoint.Y - (theta1 / 2 * cost - theta1 * sint));

            // The figure is filled but left open. It traces the shortened shaft, both barbs, the
            // head base, and then the base again back to pt4.
            context.BeginFigure(sPoint, true, false);
            context.LineTo(ePoint, true, true);
            context.LineTo(pt3, true, true);
            context.LineTo(ePoint, true, true);
            context.LineTo(pt4, true, true);
            context.LineTo(pt3, true, true);
            context.LineTo(pt4, true, true);
        }

        /// <summary>
        /// Called whenever the control is drawn. base.OnRender paints the shape's geometry first,
        /// so the bubble is drawn on top of the arrow.
        /// </summary>
        protected override void OnRender(DrawingContext g)
        {
            base.OnRender(g);
            if (this.ShowBubble)
            {
                // A circle of radius 5 is filled and outlined (1-unit pen) with the Stroke brush,
                // centred on the midpoint of the full endpoints. For (0,0) to (30,40) the centre
                // is (15,20).
                g.DrawEllipse(this.Stroke, new System.Windows.Media.Pen(this.Stroke, 1), new System.Windows.Point((From.X + To.X) / 2, (From.Y + To.Y) / 2), 5, 5);
            }
        }//每当控件要被绘制的时候回调用这个函数

        /// <summary>
        /// Builds an elbowed connector: one axis-aligned leg from (X1,Y1) to a corner point, then
        /// DrawTempGeometry continues the same open figure from that corner to (X2,Y2) with a
        /// 19-unit pull-in and a 10-unit head.
        /// </summary>
        private void DrawOrganizeArrowGeometry(System.Windows.Media.StreamGeometryContext context)
        {
            From = new System.Windows.Point(this.X1, this.Y1);
            To = new System.Windows.Point(this.X2, this.Y2);
            System.Windows.Point sPoint = From;
            context.BeginFigure(new System.Windows.Point(X1, Y1), true, false);
            // The corner depends on comparing the signed X and Y differences. For (0,0) to
            // (100,50), -100 is less than -50, so the first leg goes horizontally to (104,0).
            // Otherwise the first leg goes vertically to (X1,Y2).
            if (X1 - X2 < Y1 - Y2)
            {
                sPoint = new System.Windows.Point(X2 + 4, Y1);
                context.LineTo(sPoint, true, true);
            }
            else
            {
                sPoint = new System.Windows.Point(X1, Y2);
                context.LineTo(sPoint, true, true);
            }
            DrawTempGeometry(sPoint, context);
        }
        /// <summary>
        /// Continues a figure that is already open. It adds the second leg and the head, but never
        /// calls BeginFigure, so it needs a context whose current point is from.
        /// </summary>
        private void DrawTempGeometry(System.Windows.Point from, System.Windows.Media.StreamGeometryContext context)
        {
            From = from;
            To = new System.Windows.Point(this.X2, this.Y2);
            System.Windows.Point sPoint = From;
            System.Windows.Point ePoint = To;
            X2 = To.X;
            Y2 = To.Y;//重新设置
            double k;
            // Here the vertical-line case only forces k to 1 and gets no correction along the Y
            // axis afterward.
            if (X2 == From.X)
                k = 1;
            else
                k = ((double)Y2 - (double)From.Y) / ((double)X2 - (double)From.X);
            // The same 19-unit pull-in is applied, measured from the corner instead of (X1,Y1).
            // From corner (104,0) to (100,50), k is -12.5 and the else branch runs, so ePoint
            // becomes about (101.5,31.1), 19 units back toward the corner.
            if (sPoint.X < ePoint.X)
            {
                sPoint.X = From.X + 19 / Math.Sqrt(1 + k * k);
                sPoint.Y = From.Y + 19 * k / Math.Sqrt(1 + k * k);

                ePoint.X = X2 - 19 / Math.Sqrt(1 + k * k);
                ePoint.Y = Y2 - 19 * k / Math.Sqrt(1 + k * k);
            }
            else
            {
                sPoint.X = From.X - 19 / Math.Sqrt(1 + k * k);
                sPoint.Y = From.Y - 19 * k / Math.Sqrt(1 + k * k);

                ePoint.X = X2 + 19 / Math.Sqrt(1 + k * k);
                ePoint.Y = Y2 + 19 * k / Math.Sqrt(1 + k * k);
            }
            double sint, cost;
            // The shortened sPoint is used only to take the shaft direction for the head; the
            // drawn leg still starts at the unshortened corner.
            double theta1 = 10, theta = Math.Atan2(sPoint.Y - ePoint.Y, sPoint.X - ePoint.X);
            cost = Math.Cos(theta);
            sint = Math.Sin(theta);
            var pt3 = new System.Windows.Point(ePoint.X + (theta1 * cost - theta1 / 2 * sint), ePoint.Y + (theta1 * sint + theta1 / 2 * cost));
            var pt4 = new System.Windows.Point(ePoint.X + (theta1 * cost + theta1 / 2 * sint), ePoint.Y - (theta1 / 2 * cost - theta1 * sint));
            // The leg runs from the corner, which is the figure's current point, to the shortened
            // end. The head is then traced in the same order as in DrawArrowGeometry.
            context.LineTo(ePoint, true, true);
            context.LineTo(pt3, true, true);
            context.LineTo(ePoint, true, true);
            context.LineTo(pt4, true, true);
            context.LineTo(pt3, true, true);
            context.LineTo(pt4, true, true);
        }
    }
}
