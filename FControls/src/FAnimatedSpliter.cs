/*
 * A templated WPF control that collapses or expands the element in the Grid column just left of
 * its own by animating that element's Width when the template's resize button is clicked.
 * IsMasters picks the path: the default path compares the element's current width with
 * MinSliderWidth and MaxSliderWidth, while the other path records the element's first width and
 * toggles between it and zero using its own flag. Each click looks up the parent Grid and column
 * again, so the control must sit in a Grid column after column zero. GridLengthAnimation
 * interpolates GridLength values, so ResizeButton_Click2 can animate a ColumnDefinition's Width
 * directly.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace FControls
{
    public class FAnimatedSpliter : Control
    {
        /// <summary>
        /// Both limits default to 0.0, so if neither is set the master path animates to zero width
        /// and then back to zero.
        /// </summary>
        public static readonly DependencyProperty MinSliderWidthProperty = DependencyProperty.Register("MinSliderWidth", typeof(double), typeof(FAnimatedSpliter), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaxSliderWidthProperty = DependencyProperty.Register("MaxSliderWidth", typeof(double), typeof(FAnimatedSpliter), new PropertyMetadata(0.0));

        /// <summary>
        /// Template part found in OnApplyTemplate; it stays null when the template has no button
        /// named btnResizeSpliter, and then no click handler is attached.
        /// </summary>
        private Button ResizeButton = null;
        /// <summary>
        /// Non-master state: true after a collapse click, false after an expand click.
        /// </summary>
        private bool bToggle;
        /// <summary>
        /// bLoad, together with a NaN dWidth, marks that the neighbouring width has not been
        /// captured yet; it is recorded once and reused by every later click.
        /// </summary>
        private bool bLoad;
        private double dWidth;
        private GridLength glLen;
        private HorizontalAlignment ha;
        private FrameworkElement fe;
        /// <summary>
        /// Column index of this splitter, read again on each click; the animated target is always
        /// in column icd - 1.
        /// </summary>
        private int icd;
        private Grid grdParent;
        /// <summary>
        /// Shared storyboards: sbAnimation and sbFadeAnimation each add a child animation to one of
        /// these on every call and then start it.
        /// </summary>
        private Storyboard myWidthAnimatedButtonStoryboard = new Storyboard();
        private Storyboard myFadeAnimatedButtonStoryboard = new Storyboard();
        private bool bOpen;

        public FAnimatedSpliter()
        {
            // NaN marks the width as not yet captured; see the check in ResizeButton_Click.
            dWidth = Double.NaN;
            bLoad = false;
            // Defaults to the master path, ResizeButton_Click1.
            IsMasters = true;
        }

        public bool IsMasters { get; set; }

        public double MinSliderWidth
        {
            get { return (double)GetValue(MinSliderWidthProperty); }
            set { SetValue(MinSliderWidthProperty, value); }
        }

        static FAnimatedSpliter()
        {
            // Ties the control to a default style keyed by its own type, which supplies the
            // template searched in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FAnimatedSpliter), new FrameworkPropertyMetadata(typeof(FAnimatedSpliter)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ResizeButton = Template.FindName("btnResizeSpliter", this) as Button;
            if (ResizeButton != null)
            {
                // The button content switches between "3" after an expand and "4" after a
                // collapse, following the click handlers below.
                ResizeButton.Content = "3";
                ResizeButton.Click += new RoutedEventHandler(ResizeButton_Click);
            }
        }
        public void ResizeButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsMasters)
                {
                    ResizeButton_Click1(sender, e);
                }
                else
                {
                    grdParent = this.Parent as Grid;
                    icd = Grid.GetColumn(this);

                    // Runs only on the first non-master click: it stores the element to the left,
                    // its alignment, its column's width and its rendered width. Later clicks
                    // expand back to this first dWidth even if the layout has changed since then.
                    if (!bLoad && double.IsNaN(dWidth))
                    {
                        // First throws when no element sits in column icd - 1, and a parent that
                        // is not a Grid leaves grdParent null; either exception reaches the catch
                        // below, which passes only the message to General.TraceError.
                        fe = grdParent.Children.OfType<FrameworkElement>().Where(p => Grid.GetColumn(p) == icd - 1).First();
                        ha = fe.HorizontalAlignment;
                        bLoad = true;
                        glLen = grdParent.ColumnDefinitions[icd - 1].Width;
                        dWidth = fe.ActualWidth;
                    }

                    if (!bToggle)
                    {
                        bToggle = true;
                        ResizeButton.Content = "4";
                        // Left alignment pins the element to the column's left edge while its
                        // Width shrinks.
                        fe.HorizontalAlignment = HorizontalAlignment.Left;
                        // Auto makes the column follow the element's animated width, so the column
                        // narrows along with it.
                        grdParent.ColumnDefinitions[icd - 1].Width = new GridLength(0, GridUnitType.Auto);

                        DoubleAnimation da = new DoubleAnimation();
                        // Example: with a captured dWidth of 250, the Width runs 250 → 0 over half
                        // a second, and the next click runs 0 → 250.
                        da.From = dWidth;
                        da.To = 0;
                        da.Duration = new Duration(TimeSpan.FromMilliseconds(500));
                        da.Completed += new EventHandler((s, ee) =>
                        {
                        });
                        // BeginAnimation replaces any Width animation already running on fe;
                        // because From is explicit, a click during an animation jumps to that
                        // start value.
                        fe.BeginAnimation(FrameworkElement.WidthProperty, da);
                    }
                    else
                    {
                        bToggle = false;
                        ResizeButton.Content = "3";
                        fe.HorizontalAlignment = HorizontalAlignment.Left;
                        // The column stays Auto from the collapse, so it widens as the element
                        // grows back to dWidth.
                        DoubleAnimation da = new DoubleAnimation();
                        da.To = dWidth;
                        da.From = 0;
                        da.Duration = new Duration(TimeSpan.FromMilliseconds(500));
                        da.Completed += new EventHandler((s, ee) =>
                        {
                        });
                        fe.BeginAnimation(FrameworkElement.WidthProperty, da);


                    }
                }
            }
            catch(Exception ex)
            { General.TraceError(ex.Message);}
            
        }

        /// <summary>
        /// Alternative toggle that animates the column definition itself over 1.5 s, using
        /// GridLengthAnimation between the column's first captured width and zero pixels. It uses
        /// the same bLoad, dWidth, glLen and bToggle fields as the non-master path of
        /// ResizeButton_Click.
        /// </summary>
        public void ResizeButton_Click2(object sender, RoutedEventArgs e)
        {
            grdParent = this.Parent as Grid;
            icd = Grid.GetColumn(this);

            if (!bLoad && double.IsNaN(dWidth))
            {
                bLoad = true;
                glLen = grdParent.ColumnDefinitions[icd - 1].Width;
                dWidth = grdParent.ColumnDefinitions[icd - 1].ActualWidth;
            }
            if (!bToggle)
            {
                bToggle = true;
                ResizeButton.Content = "4";
                GridLengthAnimation animation = new GridLengthAnimation();
                // Example: a captured width of 200 pixels animates the column 200 → 0; the result
                // takes its unit type from To, as GridLengthAnimation.GetCurrentValue shows.
                animation.From = glLen;
                animation.To = new GridLength(0);
                animation.Duration = new Duration(TimeSpan.FromMilliseconds(1500));
                grdParent.ColumnDefinitions[icd - 1].BeginAnimation(ColumnDefinition.WidthProperty, animation);
            }
            else
            {
                bToggle = false;
                ResizeButton.Content = "3";
                GridLengthAnimation animation = new GridLengthAnimation();
                animation.To = glLen;
                animation.From = new GridLength(0);
                animation.Duration = new Duration(TimeSpan.FromMilliseconds(1500));
                grdParent.ColumnDefinitions[icd - 1].BeginAnimation(ColumnDefinition.WidthProperty, animation);
            }
        }

        /// <summary>
        /// Master path: it picks the direction from the element's live width rather than from a
        /// stored flag. Example with MinSliderWidth 40 and MaxSliderWidth 250: an element at 250
        /// differs from 40, so it animates 250 → 40 and shows "4"; at exactly 40, the next click
        /// animates 40 → 250 and shows "3".
        /// </summary>
        public void ResizeButton_Click1(object sender, RoutedEventArgs e)
        {
            try
            {
                double dFrom = 0;
                FrameworkElement fe = null;

                grdParent = this.Parent as Grid;
                icd = Grid.GetColumn(this);
                 fe = grdParent.Children.OfType<FrameworkElement>().Where(p => Grid.GetColumn(p) == icd - 1).First();
                dFrom = fe.ActualWidth;

                // Exact comparison: any width other than MinSliderWidth, including one caught
                // partway through an animation, takes the collapse branch.
                if (dFrom != MinSliderWidth)
                {
                    ResizeButton.Content = "4";
                    fe.HorizontalAlignment = HorizontalAlignment.Left;
                    sbAnimation(fe, dFrom, MinSliderWidth);
                }
                else
                {
                    ResizeButton.Content = "3";
                    sbAnimation(fe, dFrom, MaxSliderWidth);
                }

            }
            catch (Exception ex)
            { General.TraceError(ex.Message); }

        }
        public double MaxSliderWidth
        {
            get { return (double)GetValue(MaxSliderWidthProperty); }
            set { SetValue(MaxSliderWidthProperty, value); }
        }

        /// <summary>
        /// Animates fe's Width from dFrom to dTo through the shared width storyboard, targeting fe
        /// by its Name. The duration is 200 ms and SpeedRatio is 0.5, so the clock runs at half
        /// speed and the visible change lasts about 400 ms.
        /// </summary>
        private void sbAnimation(FrameworkElement fe, double dFrom, double dTo) 
        {
            // Registers fe under its own Name in this control's name scope, so the target name set
            // below refers to it.
            this.RegisterName(fe.Name, fe);
            fe.HorizontalAlignment = HorizontalAlignment.Left;


            DoubleAnimation da = new DoubleAnimation();
            da.From = dFrom;
            da.To = dTo;
            da.SpeedRatio = 0.5;
            da.By = 0.2;
            da.Duration = new Duration(TimeSpan.FromMilliseconds(200));
            // Each call adds another DoubleAnimation and another Completed handler to the same
            // storyboard before starting it again.
            myWidthAnimatedButtonStoryboard.Children.Add(da);
            Storyboard.SetTargetName(da,fe.Name);
            myWidthAnimatedButtonStoryboard.Completed += new EventHandler(myWidthAnimatedButtonStoryboard_Completed);

            Storyboard.SetTargetProperty(da, new PropertyPath(FrameworkElement.WidthProperty));
            myWidthAnimatedButtonStoryboard.Begin(fe);
        }
        /// <summary>
        /// Fades fe's Opacity from dFrom to dTo over three seconds through the shared fade
        /// storyboard, targeting fe by Name; unlike sbAnimation, it registers no name first.
        /// </summary>
        private void sbFadeAnimation(FrameworkElement fe, double dFrom, double dTo)
        {
            fe.HorizontalAlignment = HorizontalAlignment.Left;
            DoubleAnimation doubleAnimation;
            doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = dFrom;
            doubleAnimation.To = dTo;
            doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(3));

            myFadeAnimatedButtonStoryboard.Children.Add(doubleAnimation);
            Storyboard.SetTargetName(doubleAnimation, fe.Name);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(FrameworkElement.OpacityProperty));
            myFadeAnimatedButtonStoryboard.Begin(fe);
        }



        void myWidthAnimatedButtonStoryboard_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Keyframe animation of fe's MinWidth. The dFrom and dTo arguments are overwritten with 0
        /// and 250, so every call eases MinWidth from 0 to 250 by the two-second mark and holds it
        /// there until the three-second duration ends.
        /// </summary>
        private void DD(FrameworkElement fe, double dFrom, double dTo)
        {
            dFrom = 0.0;
            dTo = 250.0;
            this.RegisterName(fe.Name, fe);
            fe.HorizontalAlignment = HorizontalAlignment.Left;

            DoubleAnimationUsingKeyFrames resizeButton = new DoubleAnimationUsingKeyFrames();
                           
                            resizeButton.Duration = TimeSpan.FromSeconds(3);

                     // Each KeySpline's control points shape the easing of the segment that ends
                     // at its frame; the first frame, at time zero, sets the start value.
                     resizeButton.KeyFrames.Add(new SplineDoubleKeyFrame(dFrom,KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.0)),new KeySpline(0.1,1,0.5,0.9)));
                     resizeButton.KeyFrames.Add(new SplineDoubleKeyFrame(dTo,KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.0)),new KeySpline(1,0.9,1,1)));
                     resizeButton.KeyFrames.Add(new SplineDoubleKeyFrame(dTo, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.0)), new KeySpline(1, 0.9, 1, 1)));
                            Storyboard.SetTargetName(resizeButton, fe.Name);
                           Storyboard.SetTargetProperty(resizeButton, new PropertyPath(FrameworkElement.MinWidthProperty));
                            Storyboard storyboard = new Storyboard { Children = { resizeButton } };
                                                        storyboard.Begin(fe);
        }
    }

    /// <summary>
    /// Animation timeline whose output type is GridLength, so it can drive properties such as
    /// ColumnDefinition.Width.
    /// </summary>
    class GridLengthAnimation : AnimationTimeline
    {
        #region Public Properties

        public override Type TargetPropertyType
        {
            get
            {
                return typeof(GridLength);
            }
        }

        /// <summary>
        /// Freezable cloning calls this to create the empty instance that it then fills in.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        /// <summary>
        /// The desired size of the target property when the animation starts.
        /// </summary>
        public GridLength From
        {
            get { return (GridLength)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        /// <summary>
        /// The desired size of the target property when the animation
        /// completes.
        /// </summary>
        public GridLength To
        {
            get { return (GridLength)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(GridLength),
            typeof(GridLengthAnimation));

        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(GridLength),
            typeof(GridLengthAnimation));

        #endregion

        #region Animation Overrides

        /// <summary>
        /// Linear interpolation by clock progress, with the unit type always taken from To.
        /// Example: From 200, To 0 and progress 0.25 take the first branch, giving (1 − 0.25) ×
        /// (200 − 0) + 0 = 150. Both branches equal From + progress × (To − From); each is written
        /// so that the difference it multiplies is not negative.
        /// </summary>
        public override object GetCurrentValue(object defaultOriginValue,
            object defaultDestinationValue, AnimationClock animationClock)
        {
                double fromValue = ((GridLength)GetValue(FromProperty)).Value;

                // A From value of 1 starts from the value of the animated property.
                if (fromValue == 1)
                {
                    // The test looks only at the number, so a From of 1 pixel and a From of 1*
                    // both start from the current value.
                    fromValue = ((GridLength)defaultOriginValue).Value;
                }
                double toValue = ((GridLength)GetValue(ToProperty)).Value;
                if (fromValue > toValue)
                {
                    return new GridLength(
                        ((1.0 - animationClock.CurrentProgress.Value)
                        * (fromValue - toValue)) + toValue,
                        ((GridLength)GetValue(ToProperty)).GridUnitType);
                }
                else
                {
                    return new GridLength(
                        (animationClock.CurrentProgress.Value
                        * (toValue - fromValue)) + fromValue,
                        ((GridLength)GetValue(ToProperty)).GridUnitType);
                }
        }

        #endregion
    }
}
