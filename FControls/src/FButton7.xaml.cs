using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FControls
{
    /// <summary>
    /// This is a FlatButton control used frequently in the screens of the payroll
    /// and human capital applications.  It provides a variety of button and tooltip
    /// behaviors, including hover over color shifts, colors and gradients, images, titles,
    /// tooltips, and many properties for determining formatting, appearance, and base state.
    /// </summary>
    public partial class FButton7 : UserControl
    {
        #region Constructors and Destructors
        public FButton7()
        {
            InitializeComponent();
        }
        #endregion

        #region Fields

        private bool bToolTip = false;
        private string _title = string.Empty;
        private Point tempPoint = new Point();
        
        #endregion

        #region Events
        /// <summary>
        /// This is the event for checking for a left mouse button up on this button.
        /// It is used by the parent window to further process any requested action that
        /// should occur as a result of this button being pressed.
        /// </summary>
        public event System.Windows.RoutedEventHandler Click;

        /// <summary>
        /// This function fires the Click event if a left mouse button up event has
        /// been driven for this button.
        /// </summary>
        /// <param name="e">
        /// This is the Event Arguments object passed in
        /// when the function is called.
        /// </param>
        protected override void OnPreviewMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // This fires on every left-button release over the control, before child elements see
            // it.
            if (Click != null) Click(this, e);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            if (Click != null && (e.Key == Key.Return || e.Key == Key.Space)) Click(this, e);
        }
        #endregion


        #region Handlers
        /// <summary>
        /// This function repositions the center and origin of the light gradient brush
        /// horizontally to follow the mouse, relative to the width of the control,
        /// keeping them at the bottom edge.
        /// </summary>
        /// <param name="sender">
        /// This is the object that calls this handler.
        /// </param>
        /// <param name="e">
        /// This is the Event Argument packages passed by
        /// the control to this function.
        /// </param>
        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {
            Point m = e.GetPosition(this);
            tempPoint.X = m.X / ActualWidth;
            tempPoint.Y = 1;
            // Brush coordinates are relative to the grid, so X is a fraction of the width and Y of
            // 1 is the bottom edge. A mouse at 30 on a 120-wide button gives 0.25. Point is a
            // value type, so both properties get their own copy.
            this.brushLight.Center = this.brushLight.GradientOrigin = tempPoint;
        }
        #endregion

        #region Properties
        /// <summary>
        /// This is the Title property of the button.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                tbToolTip.Text = value;
                // Value must not be null. An empty title removes the whole tooltip, and a later
                // non-empty title does not put it back.
                if (value.Length == 0)
                {
                    this.LayoutRoot.ToolTip = null;
                }
            }
        }

        public bool ToolTipVisible
        {
            get { return bToolTip; }
            set 
            { 
                bToolTip = value;
                // Only the tooltip image is shown or hidden, not the tooltip.
                if (bToolTip)
                {
                    imgTooltip.Visibility = Visibility.Visible;
                }
                else
                {
                    imgTooltip.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// This is the TransitionColor property of the button.
        /// </summary>

        public Color TransitionColor
        {
            get { return transitionColor.Color; }
            set 
            { 
                transitionColor.Color = value;
                // The middle stop keeps the same hue at alpha 64, like the XAML default #40FFFFFF;
                // red gives #40FF0000.
                transitionSubColor.Color = Color.FromArgb(64,value.R,value.G,value.B);
            }
        }

        /// <summary>
        /// Gets or sets the image of the button and of its tooltip.
        /// </summary>
        public ImageSource ImageSource
        {
            set
            {
                this.imgItem.Source = value;
                this.imgTooltip.Source = value;
            }
            get
            {
                return this.imgItem.Source;
            }
        }
        #endregion

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter myConverter = new System.Windows.Media.BrushConverter();
            // Color.ToString gives "#AARRGGBB", which becomes a new brush on every move.
            System.Windows.Media.SolidColorBrush b = myConverter.ConvertFromString(this.TransitionColor.ToString()) as SolidColorBrush;
            this.brdMain.BorderBrush = b;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // This local value replaces the DynamicResource set in the XAML, so later changes to
            // BrushBorder no longer reach the border.
            this.brdMain.BorderBrush = this.TryFindResource("BrushBorder") as Brush;
        }

        /// <summary>
        /// The fades set only To, so a quick leave fades from whatever opacity the enter reached.
        /// </summary>
        private void LayoutRoot_MouseEnter(object sender, MouseEventArgs e)
        {
            ((Storyboard)this.TryFindResource("AnimEnter")).Begin();
        }

        private void LayoutRoot_MouseLeave(object sender, MouseEventArgs e)
        {
            ((Storyboard)this.TryFindResource("AnimLeave")).Begin();
        }
    }
}
