/*
 * Displays one node as a user control: a circle by default, or a rectangular grid when the
 * constructors are passed false. The three-argument constructor also places a supplied element
 * into grdCtrlHost and sets the header text. When the parent is a RoutingPanel with OpenDetails
 * on, presses on gridrect alternate between the open and close width storyboards and close the
 * details popup. The info button opens and closes that popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Xml.Serialization;
using System.IO;
using System.Xml.XPath;
using Path = System.Windows.Shapes.Path;

namespace FControls
{
    /// <summary>
    /// Represents a node on a path.
    /// </summary>
    public partial class FNodeCtrl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set only by the three-argument constructor, then added to grdCtrlHost by
        /// AddChildControl; it stays null with the other constructors, so nothing is hosted.
        /// </summary>
        private System.Windows.FrameworkElement fmChildControl;

        #region Overloaded constructors
        /// <summary>
        /// Initializes a new instance of the FNodeCtrl class.
        /// </summary> 
        public FNodeCtrl()
        {
            InitializeComponent();
        }
        public FNodeCtrl(bool IsCircle)
        {
            InitializeComponent();
            // Only false changes the layout, showing the rectangle grid and hiding the circle;
            // true keeps the visibility set in markup.
            if (IsCircle == false)
            {
                gridrect.Visibility = System.Windows.Visibility.Visible;
                rectcircle.Visibility = System.Windows.Visibility.Hidden;

            }
        }
        /// <summary>
        /// Initializes a new instance of the FNodeCtrl class.
        /// </summary> 
        public FNodeCtrl(bool IsCircle, FrameworkElement fe, string strHeaderText)
        {
            InitializeComponent();
            // Must be stored before AddChildControl runs, because that method reads this field.
            fmChildControl = fe;
            if (IsCircle == false)
            {
                gridrect.Visibility = System.Windows.Visibility.Visible;
                rectcircle.Visibility = System.Windows.Visibility.Hidden;
            }
            AddChildControl();
            TBHeader.Text = strHeaderText;
        }


        #endregion
        /// <summary>
        /// bFirstClick records whether the open animation was the last one started, so the next
        /// press plays the other one; bPOpOpen tracks whether the info button left the popup open.
        /// </summary>
        bool bFirstClick = false;
        bool bPOpOpen = false;
        private void gridrect_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Presses on the panel's own buttons are left to their handlers.
            if (btnInfo.IsMouseOver || btnShowParent.IsMouseOver)
                return;
            //Check if parent display details option is off then do nothing
            if (this.Parent as RoutingPanel != null)
            {
                // Without a RoutingPanel parent, or with OpenDetails off, a press changes neither
                // the animation state nor the popup.
                if ((this.Parent as RoutingPanel).OpenDetails == false)
                    return;

                if (bFirstClick == false)
                {
                    WidthAnimationOpen();

                    // The popup is closed on each toggle, so it is not left showing while the
                    // width animates.
                    if (PopShowDetails.IsOpen == true)
                        PopShowDetails.IsOpen = false;
                    bFirstClick = true;
                }
                else
                {
                    WidthAnimationClose();

                    if (PopShowDetails.IsOpen == true)
                    {
                        PopShowDetails.IsOpen = false;
                        bPOpOpen = false;
                    }
                    bFirstClick = false;
                }
            }
        }
        private void WidthAnimationOpen()
        {
            // The storyboard is found by key through the resource tree and begun with this control
            // as its scope; the key must resolve, since the result is used without a null check.
            Storyboard sb = this.TryFindResource("sbSlideGrdOpen") as Storyboard;
            sb.Begin(this);
        }

        private void WidthAnimationClose()
        {
            Storyboard sb = this.TryFindResource("sbSlideGrdClose") as Storyboard;
            sb.Begin(this);

        }

        private void sbSlideGrdOpen_Completed(object sender, EventArgs e)
        {

        }

        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnInfo_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each press flips the popup, open to closed or closed to open, and keeps bPOpOpen in
            // step.
            if (bPOpOpen == false)
            {
                PopShowDetails.IsOpen = true;
                bPOpOpen = true;
            }
            else
            {
                PopShowDetails.IsOpen = false;
                bPOpOpen = false;
            }

        }


        private void btnShowParent_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void AddChildControl()
        {
            if (fmChildControl != null)
            {
                // Puts the element in the first cell of grdCtrlHost before adding it as a child.
                Grid.SetColumn(fmChildControl, 0);
                Grid.SetRow(fmChildControl, 0);
                this.grdCtrlHost.Children.Add(fmChildControl);
            }

        }

        private void btnShowParent_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
