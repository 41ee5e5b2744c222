/*
 * A WPF Grid that paints a ruler along its width or height and then overlays a gradient.
 * IsVertical and UnitType are dependency properties whose change callbacks copy the new values
 * into private fields. OnRender reads only those fields, so changes must go through SetValue or a
 * binding to reach the drawing. Both properties carry AffectsRender, so a change also triggers a
 * redraw. UnitType sets the spacing between numbered major ticks, and each interval is split into
 * ten minor ticks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;
using Focus.Common.DataStructs;

namespace FControls
{
    public partial class FRular : Grid
    {
        #region Public Dependency Properties

        /// <summary>
        /// Defaults to false and binds two-way by default. The callback mirrors the value into
        /// m_bVertical.
        /// </summary>
        public static readonly DependencyProperty IsVerticalProperty = DependencyProperty.Register
                                                    ("IsVertical", typeof(bool), typeof(FRular),
                                                    new FrameworkPropertyMetadata((bool)false,
                                                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender, OnIsVerticalPropertyChanged));
        public static readonly DependencyProperty UnitTypeProperty = DependencyProperty.Register
                                                    ("UnitType", typeof(Unit), typeof(FRular),
                                                    new FrameworkPropertyMetadata(Unit.PIXEL,
                                                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender, OnUnitTypePropertyChanged));

        #endregion

        #region Private Variables

        /// <summary>
        /// Both brushes are built once in the constructor and reused on every render. As written
        /// they are the same top-to-bottom gradient, from nearly transparent white to light gray.
        /// </summary>
        Brush m_brHorzHeader;
        Brush m_brVertHeader;
        /// <summary>
        /// Cached copies of the dependency property values that the drawing code and the CLR
        /// getters read. The constructor sets them to match the registered defaults.
        /// </summary>
        bool m_bVertical;
        Unit m_objUnit;

        #endregion

        #region Constructor
        public FRular()
        {
            InitializeComponent();
            m_objUnit = Unit.PIXEL;
            m_bVertical = false;

            m_brHorzHeader = new LinearGradientBrush()
            {
                StartPoint = new Point(0.5, 0),
                EndPoint = new Point(0.5, 1),
                GradientStops = new GradientStopCollection()
                {
                    new GradientStop()
                    {
                        Color = Color.FromArgb(8, 255, 255, 255),
                        Offset = 0
                    },
                    new GradientStop()
                    {
                        Color = Colors.LightGray,
                        Offset = 1
                    }
                }
            };

            m_brVertHeader = new LinearGradientBrush()
            {
                StartPoint = new Point(0.5, 0),
                EndPoint = new Point(0.5, 1),
                GradientStops = new GradientStopCollection()
                {
                    new GradientStop()
                    {
                        Color = Color.FromArgb(8, 255, 255, 255),
                        Offset = 0
                    },
                    new GradientStop()
                    {
                        Color = Colors.LightGray,
                        Offset = 1
                    }
                }
            };
        }
        #endregion


        #region Overrides

        /// <summary>
        /// The order matters: the base Grid renders first, then the ticks and labels, and the
        /// gradient rectangle last, so the gradient covers the whole control above the ticks.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            DrawRular(dc);

            if (m_bVertical)
            {
                dc.DrawRectangle(m_brVertHeader, null,
                                new Rect(0, 0, ActualWidth, ActualHeight));
            }
            else
            {
                dc.DrawRectangle(m_brHorzHeader, null,
                                    new Rect(0, 0, ActualWidth, ActualHeight));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Tick j*10+i sits 10 + j*x + i*(x/10) along the axis, where x is the major spacing chosen
        /// from the unit. For PIXEL with j=2 and i=3, that is 10 + 144.54 + 21.681 = 176.221.
        /// </summary>
        void DrawRular(DrawingContext dc)
        {
            int i = 0;
            double j = 0;
            double x = 0;
            double dOnemm = 0;
            double length = 0;
            double thickness = 0.5;
            double x1, x2, y1, y2;

            Brush brPen = Brushes.Black;
            // Any exception thrown while drawing is swallowed. The ruler may then be partly drawn,
            // but OnRender still paints the gradient.
            try
            {
                // For any unit value other than these two, x stays 0 and every tick lands at
                // offset 10.
                switch (m_objUnit)
                {
                    case Unit.PRINT_FORMAT:
                        x = 28.452755905511808;
                        break;
                    case Unit.PIXEL:
                        x = 72.27d;
                        break;
                }

                dOnemm = x / 10;
                length = m_bVertical ? ActualHeight : ActualWidth;
                thickness = 0.5;

                // j advances by whole numbers and stops once it passes the control's length in
                // device-independent units. Ticks placed beyond the visible size are still issued.
                for (j = 0; j < length + 1; j++)
                {
                    if (m_bVertical)
                    {
                        for (i = 0; i < 10; i++)
                        {
                            // The +10 moves the zero mark 10 units in from the top edge.
                            y1 = y2 = (i * dOnemm + j * x) + 10;
                            x2 = ActualWidth;
                            // Every tick ends at the right edge. Major ticks reach halfway across,
                            // the fifth tick is 17 units long, and the rest are 12. With a width
                            // of 30, these start at 15, 13 and 18 respectively.
                            if (i == 0)
                            {
                                x1 = x2 / 2;
                            }
                            else if (i == 5)
                            {
                                x1 = x2 - 17;
                            }
                            else
                            {
                                x1 = x2 - 12;
                            }
                            // A new Pen is created for each tick, 0.5 units thick and black.
                            dc.DrawLine(new Pen(brPen, thickness), new Point(x1, y1), new Point(x2, y2));
                        }

                        // The first major tick has no label. Each later major tick is labelled
                        // with its index j.
                        if (j > 0)
                        {
                            var text = new FormattedText(j.ToString(), CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight, new Typeface(new FontFamily("New Courier"),
                            FontStyles.Normal, FontWeights.Regular, new FontStretch()), 12, Brushes.Black);
                            // The label's y is j*x - 8 and ignores the 10-unit tick offset. For
                            // PIXEL with j=1, the text is placed at y=64.27 while the tick is at
                            // 82.27.
                            dc.DrawText(text, new Point(3, (j * x) - 8));
                        }
                    }
                    else
                    {
                        for (i = 0; i < 10; i++)
                        {
                            // Horizontal mode mirrors the vertical layout: ticks stand on the
                            // bottom edge and grow upward.
                            x1 = x2 = (i * dOnemm + j * x) + 10;
                            y2 = ActualHeight;
                            if (i == 0)
                            {
                                y1 = y2 / 2;
                            }
                            else if (i == 5)
                            {
                                y1 = y2 - 17;
                            }
                            else
                            {
                                y1 = y2 - 12;
                            }
                            dc.DrawLine(new Pen(brPen, thickness), new Point(x1, y1), new Point(x2, y2));
                        }

                        if (j > 0)
                        {
                            var text = new FormattedText(j.ToString(), CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight, new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal,
                            FontWeights.Regular, new FontStretch()), 12, Brushes.Black);
                            // Labels sit at the top edge at j*x - 29, shifted 3 more units left
                            // once j has two digits. For PIXEL with j=10, that gives 722.7 - 32 =
                            // 690.7.
                            dc.DrawText(text, new Point(j * x - 29 - (j > 9 ? 3 : 0), 0));
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        #region Depedency Property Callbacks

        /// <summary>
        /// Both properties' metadata has AffectsRender, so a change requests a new render pass.
        /// </summary>
        protected static void OnIsVerticalPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on FRular, so the cast always matches.
            if (e.NewValue != null)
            {
                (sender as FRular).m_bVertical = Convert.ToBoolean(e.NewValue);
            }
        }

        /// <summary>
        /// Updates the field that DrawRular switches on. The AffectsRender redraw then picks up the
        /// new spacing.
        /// </summary>
        protected static void OnUnitTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                (sender as FRular).m_objUnit = (Unit)e.NewValue;
            }
        }
        #endregion

        #endregion

        #region Public Properties
        /// <summary>
        /// The getter returns the cached field rather than calling GetValue, so it reflects the
        /// value only after the change callback has run.
        /// </summary>
        public bool IsVertical
        {
            get { return m_bVertical; }
            set
            {
                SetValue(IsVerticalProperty, value);
            }
        }

        public Unit UnitType
        {
            get { return m_objUnit; }
            set
            {
                // Going through SetValue fires the callback and the redraw. Writing the field
                // directly would do neither.
                SetValue(UnitTypeProperty, value);
            }
        }
        #endregion
    }
}
