/*
 * Lets the user move a panel inside its parent Grid by dragging its body, resize it through a
 * corner grip, and then snap it back into the Grid's cells. A move captures the mouse and shifts
 * the panel with a TranslateTransform. On release, the panel's drawn top-left and bottom-right
 * corners are mapped to a row, a column, spans and margins. A resize first lays the panel over the
 * whole grid at a fixed size with its absolute position as a left/top margin, then grows that size
 * on each thumb delta, and on completion converts the margin position back into cells the same
 * way. The cursor value and the bFirst and bDrag flags carry the current mode between handlers,
 * and PanelOption decides which gestures are allowed.
 */
using FControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace WelneTor
{
    /// <summary>
    /// Interaction logic for FMovingPanel.xaml
    /// </summary>
    public partial class FMovingPanel : UserControl
    {
        /// <summary>
        /// True while the panel sits in its snapped cell layout; cleared when a move captures the
        /// mouse or a resize switches to whole-grid layout, and set again by each snap.
        /// </summary>
        bool bFirst = true;
        /// <summary>
        /// True from a move's button press until its release; gates the translate in
        /// OnPreviewMouseMove.
        /// </summary>
        private bool bDrag;
        /// <summary>
        /// Pointer position inside the panel; also reused for the resize-corner hit test.
        /// </summary>
        private Point ptOffset;
        /// <summary>
        /// Pointer position in the parent grid at the press; each move translates by the distance
        /// from this point.
        /// </summary>
        private Point ptOffset1;

        private PanelOptions m_PanelOption;

        public FMovingPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Snaps the panel into grid cells after a resize, reading its position from Margin; that
        /// reading is valid only while the panel sits at row 0, column 0 with left/top alignment,
        /// as onDragStarted leaves it.
        /// </summary>
        private void SetGridStyle()
        {
            // 1x1 probe at the panel's top-left, with negative coordinates clamped to 0.
            Rect r1 = new Rect(
                Margin.Left < 0 ? 0 : Margin.Left
                , Margin.Top > 0 ? Margin.Top : 0, 1, 1);
            // 1x1 probe whose right and bottom edges fall on the panel's right and bottom edges,
            // clamped to stay inside the grid.
            Rect r2 = new Rect(
                Margin.Left + ActualWidth - 1 > ParentGrid.ActualWidth - 1 ? ParentGrid.ActualWidth - 1 : Margin.Left + ActualWidth - 1
                , Margin.Top + ActualHeight - 1 > ParentGrid.ActualHeight - 1 ? ParentGrid.ActualHeight - 1 : Margin.Top + ActualHeight - 1, 1, 1);
            Rect r = new Rect();
            bool bDone = false;
            double leftMargin = 0;
            double topMargin = 0;
            double rightMargin = 0;
            double bottomMargin = 0;
            int col1 = 0;
            int row1 = 0;
            int col2 = 1;
            int row2 = 1;
            r.Width = 0;
            r.Height = 0;
            r.X = 0;
            // Scans column by column, each column top to bottom, and takes the first cell the
            // top-left probe touches; leftMargin and topMargin are measured from that cell's
            // origin. Example: columns 100 and 200 wide, two rows 50 high, panel at (130,20) sized
            // 120x60: the probe first hits column 1, row 0, giving margins 30 and 20.
            for (int i = 0; !bDone && i < ParentGrid.ColumnDefinitions.Count; i++)
            {
                r.Y = 0;
                for (int j = 0; j < ParentGrid.RowDefinitions.Count; j++)
                {
                    leftMargin = r1.X - r.X;
                    topMargin = r1.Y - r.Y;
                    r.Width = ParentGrid.ColumnDefinitions[i].ActualWidth;
                    r.Height = ParentGrid.RowDefinitions[j].ActualHeight;
                    if (r1.IntersectsWith(r))
                    {
                        col1 = i;
                        row1 = j;
                        bDone = true;
                        break;
                    }
                    r.Y += ParentGrid.RowDefinitions[j].ActualHeight;
                    if (bDone == true)
                        break;
                }
                r.X = r.Left + ParentGrid.ColumnDefinitions[i].ActualWidth;
            }
            bDone = false;
            r.Width = 0;
            r.Height = 0;
            r.X = 0;
            // Same scan for the bottom-right probe; the cell found sets the spans relative to the
            // first cell and the gaps to that cell's right and bottom edges. Continuing the
            // example: the probe's edges are at (250,80), found in column 1, row 1, so the spans
            // are 1 and 2 and the right and bottom margins are 300-250=50 and 100-80=20.
            for (int i = 0; !bDone && i < ParentGrid.ColumnDefinitions.Count; i++)
            {
                r.Y = 0;
                for (int j = 0; j < ParentGrid.RowDefinitions.Count; j++)
                {
                    r.Width = ParentGrid.ColumnDefinitions[i].ActualWidth;
                    r.Height = ParentGrid.RowDefinitions[j].ActualHeight;
                    if (r2.IntersectsWith(r))
                    {
                        rightMargin = r.Right - r2.Right;
                        bottomMargin = r.Bottom - r2.Bottom;
                        col2 = i - col1 + 1;
                        row2 = j - row1 + 1;
                        bDone = true;
                        break;
                    }
                    r.Y += ParentGrid.RowDefinitions[j].ActualHeight;
                    if (bDone == true)
                        break;
                }
                r.X = r.Left + ParentGrid.ColumnDefinitions[i].ActualWidth;
            }
            // Stretching with NaN size undoes the fixed size set by onDragStarted, so the panel
            // fills its span minus the margins.
            HorizontalAlignment = HorizontalAlignment.Stretch; VerticalAlignment = VerticalAlignment.Stretch;
            Width = System.Double.NaN;
            Height = System.Double.NaN;
            Grid.SetColumnSpan(this, col2);
            Grid.SetRowSpan(this, row2);
            Grid.SetRow(this, row1);
            Grid.SetColumn(this, col1);
            // Negative margins are clamped to 0.
            Margin = new Thickness(
                 leftMargin < 0 ? 0 : leftMargin
                , topMargin > 0 ? topMargin : 0, rightMargin < 0 ? 0 : rightMargin
                , bottomMargin > 0 ? bottomMargin : 0);
            // Back in cell layout, so the next resize start prepares the panel again.
            bFirst = true;
        }

        /// <summary>
        /// Snaps the panel to the grid cells under its drop position.
        /// </summary>
        /// <param name="me">The mouse event that ended the drag</param>
        private void SetGridStyle(
              System.Windows.Input.
              MouseButtonEventArgs me)
        {
            // Mouse position in the grid minus mouse position in the panel gives the panel's drawn
            // top-left in grid coordinates, which includes the drag's translate.
            Point ptOffSet = me.GetPosition(this);
            Point ptParent = me.GetPosition(ParentGrid);
            ptParent.Offset(-ptOffSet.X, -ptOffSet.Y);

            Rect r1 = new Rect(
                ptParent.X < 0 ? 0 : ptParent.X
                , ptParent.Y > 0 ? ptParent.Y : 0, 1, 1);
            Rect r2 = new Rect(
                ptParent.X + ActualWidth - 1 > ParentGrid.ActualWidth - 1 ? ParentGrid.ActualWidth - 1 : ptParent.X + ActualWidth - 1
                , ptParent.Y + ActualHeight - 1 > ParentGrid.ActualHeight - 1 ? ParentGrid.ActualHeight - 1 : ptParent.Y + ActualHeight - 1, 1, 1);
            Rect r = new Rect();
            bool bDone = false;
            double leftMargin = 0;
            double topMargin = 0;
            double rightMargin = 0;
            double bottomMargin = 0;
            int col1 = 0;
            int row1 = 0;
            int col2 = 1;
            int row2 = 1;
            r.Width = 0;
            r.Height = 0;
            r.X = 0;
            for (int i = 0; !bDone && i < ParentGrid.ColumnDefinitions.Count; i++)
            {
                r.Y = 0;
                for (int j = 0; j < ParentGrid.RowDefinitions.Count; j++)
                {
                    leftMargin = r1.X - r.X;
                    topMargin = r1.Y - r.Y;
                    r.Width = ParentGrid.ColumnDefinitions[i].ActualWidth;
                    r.Height = ParentGrid.RowDefinitions[j].ActualHeight;
                    if (r1.IntersectsWith(r))
                    {
                        col1 = i;
                        row1 = j;
                        bDone = true;
                        break;
                    }
                    r.Y += ParentGrid.RowDefinitions[j].ActualHeight;
                    if (bDone == true)
                        break;
                }
                r.X = r.Left + ParentGrid.ColumnDefinitions[i].ActualWidth;
            }
            bDone = false;
            r.Width = 0;
            r.Height = 0;
            r.X = 0;
            for (int i = 0; !bDone && i < ParentGrid.ColumnDefinitions.Count; i++)
            {
                r.Y = 0;
                for (int j = 0; j < ParentGrid.RowDefinitions.Count; j++)
                {
                    r.Width = ParentGrid.ColumnDefinitions[i].ActualWidth;
                    r.Height = ParentGrid.RowDefinitions[j].ActualHeight;
                    if (r2.IntersectsWith(r))
                    {
                        rightMargin = r.Right - r2.Right;
                        bottomMargin = r.Bottom - r2.Bottom;
                        col2 = i - col1 + 1;
                        row2 = j - row1 + 1;
                        bDone = true;
                        break;
                    }
                    r.Y += ParentGrid.RowDefinitions[j].ActualHeight;
                    if (bDone == true)
                        break;
                }
                r.X = r.Left + ParentGrid.ColumnDefinitions[i].ActualWidth;
            }
            // Unlike the other overload, alignment and size are left as they are, since a move
            // changes only the render transform.
            Grid.SetColumnSpan(this, col2);
            Grid.SetRowSpan(this, row2);
            Grid.SetRow(this, row1);
            Grid.SetColumn(this, col1);
            Margin = new Thickness(
                 leftMargin < 0 ? 0 : leftMargin
                , topMargin > 0 ? topMargin : 0, rightMargin < 0 ? 0 : rightMargin
                , bottomMargin > 0 ? bottomMargin : 0);
            bFirst = true;
        }



        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            ptOffset = e.GetPosition(this);
            // Presses in the bottom-right area the size of grpresize belong to the resize grip and
            // never start a move.
            if (ptOffset.X >= ActualWidth - grpresize.ActualWidth &&
                 ptOffset.Y >= ActualHeight - grpresize.ActualHeight)
                return;

            // A move starts only on the panel itself rather than a child, with the plain arrow
            // cursor that grpresize_MouseLeave restores, and only for the floating options.
            if (!bDrag && e.Source == this && Cursor == Cursors.Arrow && (m_PanelOption == PanelOptions.Floating || m_PanelOption == PanelOptions.FloatingResizable))
            {
                if (bFirst)
                {
                    // Capture keeps mouse events coming to the panel while the pointer leaves it
                    // during the drag.
                    this.CaptureMouse();
                    bFirst = false;
                }
                Point p = Location;
                ptOffset = e.GetPosition(this);
                ptOffset1 = e.GetPosition(ParentGrid);
                // SizeAll marks a move in progress; onDragDelta skips resizing while it is set.
                Cursor = Cursors.SizeAll;
                bDrag = true;
            };

        }
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            ptOffset = e.GetPosition(this);
            if (ptOffset.X >= ActualWidth - grpresize.ActualWidth &&
                 ptOffset.Y >= ActualHeight - grpresize.ActualHeight)
                return;

            // SizeNWSE means the resize grip owns the gesture.
            if (bDrag && Cursor != Cursors.SizeNWSE)
            {
                if (m_PanelOption == PanelOptions.Floating || m_PanelOption == PanelOptions.FloatingResizable)
                {
                    this.ReleaseMouseCapture();
                    bDrag = false;
                    ptOffset.X = ptOffset.Y = 0;
                    Cursor = Cursors.Arrow;
                    // The snap reads the translated position, so it runs before the transform is
                    // cleared; afterwards the panel is placed by its new cells and margins alone.
                    SetGridStyle(e);
                    RenderTransform = null;
                }
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // Moves reported by the resize thumb are left to the thumb's handlers.
            if (e.Source is System.Windows.Controls.Primitives.Thumb)
                return;

            if (bDrag && e.LeftButton == MouseButtonState.Pressed
                 && Cursor != Cursors.SizeNWSE)
            {
               if (m_PanelOption == PanelOptions.Floating || m_PanelOption == PanelOptions.FloatingResizable)
               {
                    Point pt = e.GetPosition(ParentGrid);
                    // The translation equals the pointer's displacement in the grid since the
                    // press; layout stays untouched until release.
                    TranslateTransform t = new TranslateTransform(
                         pt.X - ptOffset1.X,
                         pt.Y - ptOffset1.Y);
                    RenderTransform = t;

                }

            }


        }



        /// <summary>
        /// Prepares for resizing: on the first call, the panel is moved to cell 0,0 spanning the
        /// whole grid, aligned left/top, with its absolute position as margin and its current size
        /// fixed. Size changes then grow from the top-left corner, and SetGridStyle can read Margin
        /// as grid coordinates.
        /// </summary>
        private void onDragStarted(object sender, DragStartedEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            if (bFirst)
            {
                // Location depends on the current row and column, so it is read before they are
                // reset.
                double t = this.Location.X;
                double l = this.Location.Y;
                Grid.SetColumnSpan(this, ParentGrid.ColumnDefinitions.Count > 0 ? ParentGrid.ColumnDefinitions.Count : 1);
                Grid.SetRowSpan(this, ParentGrid.RowDefinitions.Count > 0 ? ParentGrid.RowDefinitions.Count : 1);
                Grid.SetRow(this, 0);
                Grid.SetColumn(this, 0);
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                VerticalAlignment = System.Windows.VerticalAlignment.Top;
                Margin = new Thickness(t, l, 0, 0);
                // ActualWidth and ActualHeight still hold the size from the last layout pass, so
                // the panel keeps its size.
                Width = ActualWidth;
                Height = ActualHeight;
                bFirst = false;
            }
        }
        private void onDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (m_PanelOption == PanelOptions.Resizable || m_PanelOption == PanelOptions.FloatingResizable)
            {
                // Skipped while a body move is active.
                if (Cursor != Cursors.SizeAll)
                {
                    // The new size is the current rendered size plus the thumb's change; if either
                    // result is negative, neither dimension changes, e.g. 120x60 with changes
                    // (+30,-70) gives a height of -10 and is ignored.
                    double h = this.ActualHeight + e.VerticalChange;
                    double w = this.ActualWidth + e.HorizontalChange;
                    if (w >= 0 && h >= 0)
                    {
                        Width = w;
                        Height = h;
                    }
                }
            }
        }

        private void onDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The cursor is reset first so the next press can start a move; the panel then snaps
            // to cells from its margin position.
            Cursor = Cursors.Arrow;
            SetGridStyle();
        }


        public Grid ParentGrid
        {
            get
            {
                // Null when the parent is of a type other than Grid.
                return Parent as Grid;
            }
        }

        public Point Location
        {
            get
            {
                // Sums the widths of the columns left of the panel's column and the heights of the
                // rows above its row, then adds the margin; e.g. column 1 after a 100-wide column
                // with a left margin of 30 gives X 130.
                int col = Grid.GetColumn(this);
                double l = 0;
                for (int i = 0; i < col; i++)
                    l += ParentGrid.ColumnDefinitions[i].ActualWidth;

                int row = Grid.GetRow(this);
                double t = 0;
                for (int i = 0; i < row; i++)
                    t += ParentGrid.RowDefinitions[i].ActualHeight;

                return new Point(l + Margin.Left, t + Margin.Top);
            }
            set
            {
                // The origin of the panel's cell (what the getter adds to the margin) is
                // subtracted, so the getter reads back the same point.
                Point pCurrent = Location;
                Margin =
                    new Thickness(value.X - (pCurrent.X - Margin.Left),
                        value.Y - (pCurrent.Y - Margin.Top),
                        0, 0);
            }
        }

        /// <summary>
        /// Floating and FloatingResizable allow moving by the body; Resizable and FloatingResizable
        /// allow resizing through the thumb.
        /// </summary>
        public PanelOptions PanelOption
        {
            get
            {
                return m_PanelOption;
            }
            set
            {
                m_PanelOption = value;
            }
        }

         private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Gives the parent grid at least one column and one row, so the cell scans and the
            // span calculations have a definition to work with.
            if (ParentGrid != null)
            {
                if (ParentGrid.ColumnDefinitions.Count == 0)
                {
                    ColumnDefinition col = new ColumnDefinition();
                    ParentGrid.ColumnDefinitions.Add(col);
                }
                if (ParentGrid.RowDefinitions.Count == 0)
                {
                    RowDefinition row = new RowDefinition();
                    ParentGrid.RowDefinitions.Add(row);
                }

            }
        }

         private void grpresize_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
         {
             
             // SizeNWSE is the signal the mouse-up and mouse-move handlers check to keep resize
             // gestures from being treated as moves.
             this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
         }

         private void grpresize_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
         {

             // Restores the arrow cursor that OnPreviewMouseLeftButtonDown requires before
             // starting a move.
             this.Cursor = System.Windows.Input.Cursors.Arrow;
         }
     }



}
