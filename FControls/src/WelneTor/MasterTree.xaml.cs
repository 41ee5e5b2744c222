using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WelneTor
{
    using System.Collections.ObjectModel;
    using System.Windows.Media;
    using Focus.Common.DataStructs;
    using FControls;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for MasterTree.xaml
    /// </summary>
    public partial class MasterTree : UserControl
    {
        #region Public Enums
        /// <summary>
        /// Enum to get area selected by user in component
        /// </summary>
        public enum Area
        {
            Cell,               //When a cell is selected
            ColumnHeader,       //When column header is selected 
            Resize,             //Request to start column resize
            GridArea            //Cursor is inside the grid area
        }
        #endregion

        #region Constants
        /// <summary>
        /// Tab Charecter width
        /// </summary>
        private readonly int TAB_PIXEL = 24;
        /// <summary>
        /// initial min width of column
        /// </summary>
        private readonly int MIN_VALUE = 0;
        /// <summary>
        /// Height of each row
        /// </summary>
        private readonly int ROW_HEIGHT = 16;
        /// <summary>
        /// Default width of each new column
        /// </summary>
        private readonly double DEFUALT_WIDTH = 80;
        /// <summary>
        /// Radius of corners to draw outer border
        /// </summary>
        private readonly int CORNER_RADIUS = 0;
        /// <summary>
        /// Indentation from text start and column line
        /// </summary>
        private readonly int TEXT_MARRGIN = 5;

        #endregion

        #region Member variables
        /// <summary>
        /// To identify when used has pressed left mouse button
        /// </summary>
        private bool m_bLeftButtonDown = false;
        /// <summary>
        /// Scroll position in datagrid
        /// </summary>
        private int m_iScrollPosition = 0;
        /// <summary>
        /// Current Page being shown to user
        /// </summary>
        private int m_iCurrentPage = 0;
        /// <summary>
        /// Brush to draw grid lines
        /// </summary>
        private Brush m_brGridLine = null;
        /// <summary>
        /// Brush to draw selected cell
        /// </summary>
        private Brush m_brSelectedArea = null;
        /// <summary>
        /// Brush to draw column headers
        /// </summary>
        private Brush m_brColumnHeader = null;
        /// <summary>
        /// Brush to draw row header
        /// </summary>
        private Brush m_brRowHeader = null;
        /// <summary>
        /// mouse position when left mouse was pressed, to calculate resize of column
        /// </summary>
        private Point m_ptLeftButtonDown;
        /// <summary>
        /// Object for drawing lines between rows and columns
        /// </summary>
        private Pen m_penLine = null;
        /// <summary>
        /// Object for drawing borders around datagrid
        /// </summary>
        private Pen m_penBorder = null;
        /// <summary>
        /// Currently selected MasterTypeId
        /// </summary>
        private int m_iMasterTypeId = -1;
        /// <summary>
        /// Current layout which is being used to show data
        /// </summary>
        private int m_iLayoutId = -1;
        /// <summary>
        /// To denote is first page data has been loaded in grid
        /// </summary>
        private bool m_bDataLoaded = false;
        /// <summary>
        /// To denote is last page data has been loaded in grid
        /// </summary>
        private bool m_bEndOfRecord = false;
        /// <summary>
        /// To denote the first column width has been adjusted to the control width
        /// </summary>
        private bool m_bColumnAdjust = false;
        /// <summary>
        /// List of extra fileds required for this datagrid
        /// </summary>
        private string m_strExtraFields = string.Empty;
        /// <summary>
        /// Height of column header
        /// </summary>
        private int m_iColHeaderHeight = 30;
        /// <summary>
        /// Row index of first records in page being shown to user
        /// </summary>
        private int m_iCurrentRowIndex = 0; 
        /// <summary>
        /// Current row position inside a page, min value is zero and max is total records in one page
        /// </summary>
        private int m_iCurrentRow = -1;
        /// <summary>
        /// Current column selected
        /// </summary>
        private int m_iCurrentColumn = -1;
        /// <summary>
        /// Total rows based on datagrid height
        /// </summary>
        private int m_iTotalRows = 0;
        /// <summary>
        /// Total no of masters in this classification
        /// </summary>
        private int m_iTotalMasters = 0;
        /// <summary>
        /// Filter applied with master type 
        /// </summary>
        private string m_strFilter = string.Empty;
        /// <summary>
        /// Deepest Level among loaded rows, set by ReArrangeData and used by SetMaxTextWidth1 to
        /// reserve indentation.
        /// </summary>
        private byte m_iMaxLevel = 1;
        /// <summary>
        /// To denote area being selected by user
        /// </summary>
        private Area m_SelectedArea = Area.GridArea;

        /// <summary>
        /// All master ids for the type and filter, fetched with the first page. Each Tag holds that
        /// master's tick state as a bool.
        /// </summary>
        private List<IdNamePair> m_arrSelectedMasters = null;
        /// <summary>
        /// Master List which will be shown to user
        /// </summary>
        private List<FMasterData> m_arrData = new List<FMasterData>(); 
        /// <summary>
        /// Col=umns array for the group data
        /// </summary>
        private ObservableCollection<ColumnDetails> m_arrColumns = new ObservableCollection<ColumnDetails>();
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Dependency Propety for MasterTypeId
        /// </summary>
        public static readonly DependencyProperty MasterTypeIdProperty = DependencyProperty.Register("MasterTypeId", typeof(int), typeof(MasterTree), new FrameworkPropertyMetadata(-1, new PropertyChangedCallback(OnMasterTypeIdPropertyChanged)));
        /// <summary>
        /// Counts the ids fetched with the first page, not the rows loaded so far.
        /// </summary>
        public int TotalMasters { get { return m_iTotalMasters; } }
        /// <summary>
        /// Property for get and set the value 
        /// </summary>
        public int MasterTypeId
        {
            get { return Convert.ToInt32(GetValue(MasterTypeIdProperty)); }
            set { SetValue(MasterTypeIdProperty, value); }
        }
        /// <summary>
        /// MasterTypeId dependency Property changed call back to get new calue
        /// </summary>
        protected static void OnMasterTypeIdPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MasterTree obj = sender as MasterTree;
            if (e.NewValue != null)
            {
                obj.m_iMasterTypeId = Convert.ToInt32(e.NewValue);
                // A new type resets to the default columns and loads its first page. A layout set
                // afterwards replaces the columns.
                obj.InitializeColumns(null);
                obj.LoadMasterData(-1);
            }
        }

        /// <summary>
        /// Dependency Propety for LayoutId
        /// </summary>
        public static readonly DependencyProperty LayoutIdProperty = DependencyProperty.Register("LayoutId", typeof(int), typeof(MasterTree), new FrameworkPropertyMetadata(-1, new PropertyChangedCallback(OnLayoutIdPropertyChanged)));
        /// <summary>
        /// Property for get and set the value 
        /// </summary>
        public int LayoutId
        {
            get { return Convert.ToInt32(GetValue(LayoutIdProperty)); }
            set { SetValue(LayoutIdProperty, value); }
        }
        /// <summary>
        /// LayoutId dependency Property changed call back to get new calue
        /// </summary>
        protected static void OnLayoutIdPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MasterTree obj = sender as MasterTree;
            if (e.NewValue != null)
            {
                obj.m_iLayoutId = Convert.ToInt32(e.NewValue);
                // Only an id above 0 replaces the columns. Loaded data is cleared but not loaded
                // again here.
                obj.LoadLayout();
            }
        }
        /// <summary>
        /// Dependency Propety for Filter
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(string), typeof(MasterTree), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnFilterPropertyChanged)));
        /// <summary>
        /// Property for get and set the value 
        /// </summary>
        public string Filter
        {
            get { return Convert.ToString(GetValue(FilterProperty)); }
            set { SetValue(FilterProperty, value); }
        }
        /// <summary>
        /// Filter dependency Property changed call back to get new calue
        /// </summary>
        protected static void OnFilterPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MasterTree obj = sender as MasterTree;
            if (e.NewValue != null)
            {
                // The filter is only stored and takes effect at the next LoadMasterData call.
                obj.m_strFilter = Convert.ToString(e.NewValue);
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Set or Gets Array of ColumnDetails to use in datagrid
        /// </summary>
        public ObservableCollection<ColumnDetails> Columns
        {
            get { return m_arrColumns; }
            set { m_arrColumns = value; }
        }

        /// <summary>
        /// Set or Gets Array of all selected Masters in datagrid
        /// </summary>
        public IdNamePair[] SelectedMasters
        {
            get { return GetSelectedMasters(); }
            set { SetSelectedMasters(value); }
        }
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public MasterTree()
        {
            this.InitializeComponent();
            InitializeVariables();
        }

        /// <summary>
        /// Initialize control specific common variables
        /// </summary>
        private void InitializeVariables()
        {
            //Get required resources
            m_brRowHeader = m_brColumnHeader = TryFindResource("FGrdHeader") as Brush;
            m_strExtraFields = string.Empty;
            m_brGridLine = TryFindResource("RGridHeaderBorder") as Brush;
            //Create default pen
            m_penLine = new Pen(m_brGridLine, 0.5);
            m_penBorder = new Pen(m_brGridLine, 0.6);
            m_brSelectedArea = new SolidColorBrush(Color.FromRgb(0xCC, 0xE5, 0xFF));

            m_arrData = new List<FMasterData>();
            m_iColHeaderHeight = 30;

            m_iCurrentRowIndex = 0;
            m_iCurrentRow = m_iCurrentColumn = -1;
            m_SelectedArea = Area.GridArea; 
            m_ptLeftButtonDown = new Point();
            m_arrColumns = new ObservableCollection<ColumnDetails>();
        }

        #region Over ridden methods
        /// <summary>
        /// Overridding OnRender event of component and draw complete datagrid
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            // Order matters: the selected-row background is drawn first so the lines and text land
            // on top of it. The highlight is left out while a column resize is in progress.
            base.OnRender(dc);

            //Draw grid frame
            DrawMainGrid(dc);
            //Draw selected row if there is any
            if (m_SelectedArea != Area.Resize && m_iCurrentRow != -1) DrawSelectedArea(dc);
            //Draw column lines
            DrawColumnLines(dc);
            //Draw values in grid
            DrawValue(dc);
        }

        #region Size Change and Mouse events
        /// <summary>
        /// Override any preview key events from key list.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            bool bCallRepaint = true;
            switch (e.Key)
            {
                case Key.Down:
                    // m_iCurrentRow is the cursor within the visible rows, and m_iCurrentRowIndex
                    // is the data index of the top row. Moving down may load the next page first.
                    m_iCurrentRow++;
                    IsEndOfPageReached(m_iCurrentRow);
                    break;
                case Key.Up:
                    m_iCurrentRow--;
                    break;
                case Key.Return:
                case Key.Space:
                    SelectGroupItem();
                    break;
                case Key.PageUp:
                    m_iCurrentRowIndex -= m_iTotalRows;
                    if (m_iCurrentRowIndex < 0) m_iCurrentRowIndex = 0;
                    break;
                case Key.PageDown:
                    m_iCurrentRowIndex += m_iTotalRows;
                    // The repaint is skipped when IsEndOfPageReached steps back because the move
                    // went past the loaded data.
                    bCallRepaint = IsEndOfPageReached(m_iCurrentRowIndex);
                    break;
                case Key.F3:
                    // The search dialog works on the current type, and SelectMaster brings the
                    // chosen id into view.
                    wndSerachMaster wndSearch = new wndSerachMaster(m_iMasterTypeId);
                    if (wndSearch.ShowDialog() == true) SelectMaster(wndSearch.SelectedId);
                    break;
                case Key.End:
                    // The last loaded row becomes the top row, so it is the only data row left in
                    // view.
                    if (m_arrData != null) m_iCurrentRowIndex = m_arrData.Count - 1;
                    break;
                case Key.Home:
                    m_iCurrentRowIndex = 0;
                    break;
                case Key.Left:
                    break;
                case Key.Right:
                    break;
            }

            // A column index out of range wraps to the other end and moves the cursor one row,
            // like a text cursor.
            if (m_iCurrentColumn >= m_arrColumns.Count) 
            {
                m_iCurrentColumn = 0;
                m_iCurrentRow++;
            }

            if (m_iCurrentColumn < 0)
            {
                m_iCurrentColumn = m_arrColumns.Count - 1;
                m_iCurrentRow--;
            }

            // Leaving the visible rows keeps the cursor on the edge row and scrolls the view one
            // line instead. MoveLine returns false when it cannot scroll, and that suppresses the
            // repaint.
            if (m_iCurrentRow >= m_iTotalRows)
            {
                m_iCurrentRow -= 1;
                bCallRepaint = MoveLine(true);
            }

            if (m_iCurrentRow < 0)
            {
                m_iCurrentRow += 1;
                bCallRepaint = MoveLine(false);
            }

            if (bCallRepaint == true) this.InvalidateVisual();
        }

        /// <summary>
        /// Override mouse move event to test and dictate user with visual stuff
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // With no drag in progress, a move only updates the resize cursor and area.
            if (m_bLeftButtonDown == false)
            {
                GetResizeColumnArea(e.GetPosition(this));
                return;
            }
            
            if (m_iCurrentColumn > -1 && e.LeftButton == MouseButtonState.Pressed)
            {
                // Only the movement since the last event is added, because the anchor moves to the
                // current point right after. A drag from x 100 to x 106 widens the column by 6.
                m_arrColumns[m_iCurrentColumn].Width = Math.Max(MIN_VALUE, m_arrColumns[m_iCurrentColumn].Width + e.GetPosition(this).X - m_ptLeftButtonDown.X);
                m_ptLeftButtonDown = e.GetPosition(this);
                // Keeps the canvas, and with it the ScrollViewer extent, in step with the new
                // total width.
                mainCanvas.Width = m_arrColumns.Sum(p => p.Width);
                this.InvalidateVisual();
            }
        }
        #endregion

        #region Events of Elements
        /// <summary>
        /// Mouse left button down event
        /// </summary>
        private void ScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            m_bLeftButtonDown = false;
            // A press while the cursor shows SizeWE starts a column resize and records the anchor.
            // Any other press hit-tests the cells, and a double-click on one toggles the row the
            // same way Space does.
            if (this.Cursor == Cursors.SizeWE)
            {
                m_bLeftButtonDown = true;
                m_ptLeftButtonDown = e.GetPosition(this);
                if (e.ClickCount >= 2)
                {
                    this.InvalidateVisual();
                    return;
                }
            }
            else
            {
                m_SelectedArea = GetSelectedArea(e.GetPosition(this));
                if (e.ClickCount >= 2) SelectGroupItem();
                this.InvalidateVisual();
            }
        }
        /// <summary>
        /// Mouse left button up event
        /// </summary>
        private void ScrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the button ends a resize drag, and OnMouseMove goes back to hover testing.
            m_bLeftButtonDown = false;
        }
        /// <summary>
        /// Button wheel moving, need to scroll accordingly
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Any wheel movement becomes a page move: a negative delta pages down and a positive
            // one pages up. It goes through the key handler, so paging and loading follow the same
            // rules as the keyboard.
            OnPreviewKeyDown(new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, e.Delta < 0 ? Key.PageDown : Key.PageUp));
        }

        /// <summary>
        /// Datagrid size changed, calulate rows in a page and load page again.
        /// </summary>
        private void ScrollViewer_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Counts whole rows below the header; the height is truncated before the integer
            // division. For ActualHeight 355.7 and a 30-pixel header, (int)325.7 = 325 and 325 /
            // 16 = 20 rows.
            int iTotalRows = (int)(this.ActualHeight - m_iColHeaderHeight) / ROW_HEIGHT;
            // A reload is requested only when the row count changes, so a width-only resize just
            // repaints.
            if (iTotalRows != m_iTotalRows)
            {
                m_iTotalRows = iTotalRows;
                LoadMasterData(-1);
            }
            
            // The canvas width is the sum of all column widths, hidden ones included, which gives
            // the ScrollViewer its horizontal extent.
            mainCanvas.Width = m_arrColumns.Sum(p => p.Width);

            this.InvalidateVisual();
        }
        #endregion

        #endregion

        #region Private Methods
        /// <summary>
        /// Draw main big border around datagrid
        /// </summary>
        private void DrawMainGrid(DrawingContext g)
        {
            double dTotalWidth = 0;

            // The frame is as wide as the visible columns, capped at the control width.
            dTotalWidth = GetColumnWidth();
            //Draw Header Region rectangle
            Point ptStart = new Point(1, 1), ptEnd = new Point((this.ActualWidth < dTotalWidth ? this.ActualWidth : dTotalWidth) - 1, m_iColHeaderHeight -1);
            g.DrawRectangle(m_brColumnHeader, m_penBorder, new Rect(ptStart, ptEnd));
            ptEnd = new Point((this.ActualWidth < dTotalWidth ? this.ActualWidth : dTotalWidth) - 1, this.ActualHeight - 1);
            //Draw outer border rectangle on whole data control including all, vertical and horizental scroll bar
            g.DrawRectangle(null, m_penBorder, new Rect(ptStart, ptEnd));
        }

        /// <summary>
        /// Draws column lines and Headers of each column.
        /// </summary>
        private void DrawColumnLines(DrawingContext g)
        {
            int iIndex = 0;
            double dLeft = m_iScrollPosition;
            Point ptStart = new Point(), ptEnd = new Point();

            //Get the left position of first available column, which visisble
            for (iIndex = 0; iIndex < m_arrColumns.Count; iIndex++)
            {
                // Columns that start beyond the right edge are not drawn.
                if (dLeft > this.ActualWidth) break;
                //If column is not hidden, Increment the position and draw vertical line towards
                //the start of next column
                if (m_arrColumns[iIndex].Hidden == false)
                {
                    ptStart = new Point(dLeft, MIN_VALUE);
                    ptEnd = new Point(dLeft, m_iColHeaderHeight);
                    // No line is drawn at x 0, so the outer border is not overdrawn.
                    if (ptStart.X > 0 && ptEnd.Y > 0) g.DrawLine(m_penLine, ptStart, ptEnd);
                    ptStart.Y +=  TEXT_MARRGIN;

                    DrawText(m_arrColumns[iIndex].HeaderText, m_arrColumns[iIndex], ptStart, g, Area.ColumnHeader, false, TEXT_MARRGIN);
                    dLeft += m_arrColumns[iIndex].Width;

                }
            }
        }

        /// <summary>
        /// Draws the selected row with different background
        /// </summary>
        private void DrawSelectedArea(DrawingContext g)
        {
            Point ptStart = new Point(MIN_VALUE, MIN_VALUE);
            Point ptEnd = new Point(MIN_VALUE, MIN_VALUE);
            double dWidth = m_iScrollPosition;
            //Left position
            dWidth = GetColumnWidth();

            ptStart = new Point(MIN_VALUE, m_iCurrentRow * ROW_HEIGHT + m_iColHeaderHeight);
            ptEnd = new Point(dWidth, ((m_iCurrentRow + 1) * ROW_HEIGHT) + m_iColHeaderHeight);

            if (dWidth > 0)
            {
                if (ptStart.X < 0) ptStart.X = 0;
                g.DrawRectangle(new SolidColorBrush(Colors.YellowGreen), null, new Rect(ptStart, ptEnd));
            }
            
        }

        /// <summary>
        /// Draw text based on given parameters and align/cut the string if not 
        /// fits in column.
        /// </summary>
        private void DrawText(string strText, ColumnDetails cd, Point ptStart, DrawingContext g, Area area, bool bSelected, int iTabWidth)
        {
            if (cd.ColumnFormatting == null) cd.ColumnFormatting = DefualtFont();
            if (strText == null) strText = string.Empty;

            // Numeric columns show two decimals, so "12.5" becomes "12.50". Text that IsNumeric
            // rejects is drawn as given.
            double dValue = 0;
            if (cd.DataType == MasterDataType.mdtNumeric) strText = IsNumeric(strText) && double.TryParse(strText, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out dValue) ? string.Format("{0:0.00}", dValue) : strText;

            FormattedText formattedText = new FormattedText(strText, System.Globalization.CultureInfo.CurrentCulture,
                    System.Windows.FlowDirection.LeftToRight, new Typeface(
                    new System.Windows.Media.FontFamily(cd.ColumnFormatting.FontFamily),
                        cd.ColumnFormatting.FontStyle == (short)0
                            ? System.Windows.FontStyles.Normal
                            : System.Windows.FontStyles.Italic,
                        cd.ColumnFormatting.FontWeight == (short)0
                            ? System.Windows.FontWeights.Regular
                            : System.Windows.
                                FontWeights.Bold, new System.Windows.FontStretch()),
                    cd.ColumnFormatting.FontSize, bSelected ? Brushes.Red : Brushes.Black);

            // The text gets the column width less the indent; when the indent is wider than the
            // column, the full width is used.
            formattedText.MaxTextWidth = (cd.Width - iTabWidth) < 0 ? cd.Width : (cd.Width - iTabWidth);
            formattedText.MaxLineCount = 1;
            formattedText.TextAlignment = area == Area.ColumnHeader ? System.Windows.TextAlignment.Center : System.Windows.TextAlignment.Left;

            // Numeric and date cells are right-aligned with 5 pixels kept on each side. Their
            // headers and all other text start 5 pixels in.
            if (cd.DataType == MasterDataType.mdtNumeric || cd.DataType == MasterDataType.mdtDateTime)
            {
                if (area != Area.ColumnHeader)
                {
                    formattedText.TextAlignment = System.Windows.TextAlignment.Right;
                    formattedText.MaxTextWidth = Math.Max(MIN_VALUE, formattedText.MaxTextWidth - 2 * TEXT_MARRGIN);
                }
                else 
                {
                    ptStart.X += TEXT_MARRGIN;
                }
            }
            else 
            {
                ptStart.X += TEXT_MARRGIN;
            }
            

            //if text goes beyond the width of user control, make it fit in
            if (ptStart.X + formattedText.MaxTextWidth > this.ActualWidth)
                formattedText.MaxTextWidth = this.ActualWidth > ptStart.X ? this.ActualWidth - ptStart.X : ptStart.X -  this.ActualWidth;

            //Transform text direction if direction is right to left
            MatrixTransform trans = null;
            // In right-to-left flow the text is flipped horizontally about its own width and x is
            // negated, counteracting the mirroring WPF applies to the control.
            if (this.FlowDirection == System.Windows.FlowDirection.RightToLeft)
            {
                double w = formattedText.Width;
                double h = 0;
                trans = new MatrixTransform(-1, 0, 0, 1, w, h);
                ptStart.X = ptStart.X * -1;
            }

            if (trans != null) g.PushTransform(trans);
            g.DrawText(formattedText, ptStart);
            if (trans != null) g.Pop();
        }

        /// <summary>
        /// Draw the cell value for each visible cell
        /// </summary>
        private void DrawValue(DrawingContext g)
        {
            int iRow = 0, iCol = 0;
            double dLeft = 0;
            string strText = string.Empty;
            bool bSelected = false;

            if (m_arrData == null) return;

            for (iRow = 0; iRow <= m_arrData.Count; iRow++)
            {
                // A row is drawn only if its bottom edge fits. With a 30-pixel header and
                // ActualHeight 350, row 19 ends at 350 and is drawn, but row 20 is not. Drawing
                // also stops at the end of the loaded data.
                if (iRow * ROW_HEIGHT + m_iColHeaderHeight + ROW_HEIGHT > this.ActualHeight || (iRow + m_iCurrentRowIndex) >= m_arrData.Count) break;

                dLeft = m_iScrollPosition;
                for (iCol = 0; iCol < m_arrColumns.Count; iCol++)
                {
                    strText = string.Empty;
                    bSelected = false;
                    if (dLeft > this.ActualWidth || m_iCurrentRowIndex < 0) break;

                    if (m_arrColumns[iCol].Hidden == false)
                    {
                        Point pt = new Point(dLeft, iRow * ROW_HEIGHT + m_iColHeaderHeight);
                        pt.X += TEXT_MARRGIN;

                        if(iCol < m_arrData[m_iCurrentRowIndex + iRow].ColumnValues.Length) 
                            strText = m_arrData[m_iCurrentRowIndex + iRow].ColumnValues[iCol];

                        if (iCol == 0)
                        {
                            // The tree column is indented 24 pixels per level, then gets a 15 × 15
                            // folder or document icon, and the text starts 12 pixels further on.
                            pt.X += m_arrData[iRow + m_iCurrentRowIndex].Level * TAB_PIXEL;
                            DrawgroupImage(new Rect(new Point(pt.X, pt.Y), new Size(15, 15)), g,
                                            m_arrData[iRow + m_iCurrentRowIndex].IsGroup);
                            pt.X += 12;
                        }

                        // Ticked rows are drawn in red.
                        if (m_arrData[iRow + m_iCurrentRowIndex].IsSelected) bSelected = true;

                        DrawText(strText, m_arrColumns[iCol], pt, g, Area.Cell, bSelected, 
                            (m_arrData[iRow + m_iCurrentRowIndex].Level * TAB_PIXEL) + TEXT_MARRGIN);
                        dLeft += m_arrColumns[iCol].Width;
                    }
                }
            }
        }

        private void DrawgroupImage(Rect rctSort, DrawingContext g, bool IsGroup)
        {
            BitmapImage objImage = new BitmapImage();
            objImage.BeginInit();
            
            // Groups get the folder icon and other rows the document icon, both read from the
            // assembly's pack resources.
            if (IsGroup)
                objImage.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/Folder.png");
            else
                objImage.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/DocumentBlue.png");

            objImage.EndInit();
            g.DrawImage(objImage, rctSort);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Add a new column to datagrid with width, headertext, font of column header and font of column cell
        /// </summary>
        public void AddColumn(ColumnDetails objColumn)
        {
            // A width of 0 or less becomes the default 80, and a missing format gets the default
            // font.
            objColumn.Width = objColumn.Width <= MIN_VALUE ? DEFUALT_WIDTH : objColumn.Width;
            objColumn.ColumnFormatting = objColumn.ColumnFormatting == null ? DefualtFont() : objColumn.ColumnFormatting;
            m_arrColumns.Add(objColumn);
            this.InvalidateVisual();
        }

        /// <summary>
        /// Sets data for particular cell in datagrid
        /// </summary>
        /// <param name="RowIndex">Zero based Row Index</param>
        /// <param name="ColumnIndex">Zero Based Column Index</param>
        /// <param name="Value">Value to shown to user</param>
        public void SetCellText(int RowIndex, int ColumnIndex, object Value)
        {
            this.InvalidateVisual();
        }
        #endregion

        /// <summary>
        /// Select or unselect all master depending on bool argument 
        /// </summary>
        /// <param name="IsSelected">To Mark row seleccted</param>
        public void CheckAllMaster(bool IsSelected)
        {
            int iIndex = 0;
            // Ticks or clears the loaded rows and every id in the full list, so GetSelectedMasters
            // also counts masters not yet paged in.
            for (iIndex = 0; iIndex < m_arrData.Count; iIndex++) m_arrData[iIndex].IsSelected = IsSelected;
            
            if (m_arrSelectedMasters != null)
            {
                for (iIndex = 0; iIndex < m_arrSelectedMasters.Count; iIndex++) 
                    m_arrSelectedMasters[iIndex].Tag = IsSelected;
            }

            this.InvalidateVisual();
        }

        #region Helper Function
        /// <summary>
        /// Move current index lines up or down and refresh view
        /// </summary>
        private bool MoveLine(bool bMoveDown)
        {
            // Refuses to scroll down once the last loaded row is already within the visible rows.
            // For example, with 50 rows loaded, 20 visible and a top index of 30, nothing moves.
            if (m_arrData == null || ((m_iCurrentRowIndex + m_iTotalRows) >= m_arrData.Count && bMoveDown)) return false;

            m_iCurrentRowIndex += bMoveDown ? 1 : -1;
            // Keeps the top index from going negative when scrolling up from the first row.
            if (m_iCurrentRowIndex < 0) m_iCurrentRowIndex = 0;
            if (m_iCurrentRowIndex > m_arrData.Count) m_iCurrentRowIndex = m_arrData.Count - 1;
            
            return true;
        }

        /// <summary>
        /// Find selected area in datagrid when user double click or select a row
        /// </summary>
        private Area GetSelectedArea(Point pt)
        {
            Rect pos, area;
            Point ptStart, ptEnd;
            double dLeft = 0;
            int iCol = 0, iRow = 0;

            pos = new Rect(pt, new Size(1, 1));
            ptStart = new Point();
            ptEnd = new Point();
            // Hit-testing covers the rows that fit on screen and all columns from x 0. A hit sets
            // the cursor row and column.
            for (iRow = 0; iRow < m_iTotalRows; iRow++)
            {
                ptStart.Y = m_iColHeaderHeight + (ROW_HEIGHT * iRow);
                ptEnd.Y = m_iColHeaderHeight + (ROW_HEIGHT * iRow) + ROW_HEIGHT;

                dLeft = 0;
                for (iCol = 0; iCol < m_arrColumns.Count; iCol++)
                {
                    ptStart.X = dLeft;
                    ptEnd.X = dLeft + m_arrColumns[iCol].Width;

                    area = new Rect(ptStart, ptEnd);

                    if (area.Contains(pos)) 
                    {
                        m_iCurrentColumn = iCol;
                        m_iCurrentRow = iRow;
                        return Area.Cell;
                    }

                    dLeft += m_arrColumns[iCol].Width;
                }
            }
            return Area.GridArea;
        }

        /// <summary>
        /// Get column width for all columns in grid view
        /// </summary>
        private double GetColumnWidth()
        {
            int iIndex = 0;
            double dWidth = 0;
            if (m_arrColumns != null)
            {
                dWidth = MIN_VALUE;
                for (iIndex = 0; iIndex < m_arrColumns.Count; iIndex++)
                    if (m_arrColumns[iIndex].Hidden == false)
                        dWidth = dWidth + m_arrColumns[iIndex].Width;
            }

            // Sum of the visible column widths, capped at the control width; 0 when there are no
            // columns.
            return dWidth < this.ActualWidth ? dWidth : this.ActualWidth;
        }

        /// <summary>
        /// Find border of columns where user could resize column by moving cursor to border area and down left mouse button
        /// </summary>
        private void GetResizeColumnArea(Point pt)
        {
            Rect pos, area;
            Point ptStart, ptEnd;
            double dLeft = 0;
            int iCol = 0;

            pos = new Rect(pt, new Size(0.5, 0.5));
            this.Cursor = Cursors.Arrow;

            // Each column's left border has a 4-pixel hit zone in the header. A hit there resizes
            // the column to its left, hence iCol - 1. The cursor is reset to an arrow on every
            // move, and only a hit turns it into SizeWE.
            dLeft = 0;
            for (iCol = 0; iCol < m_arrColumns.Count; iCol++)
            {
                ptStart = new Point(dLeft - 2 + m_iScrollPosition, MIN_VALUE);
                ptEnd = new Point(dLeft + 2, m_iColHeaderHeight);

                area = new Rect(ptStart, ptEnd);

                if (area.Contains(pos))
                {
                    m_iCurrentColumn = iCol - 1;
                    this.Cursor = Cursors.SizeWE;
                    m_SelectedArea = Area.Resize;
                    return;
                }

                dLeft += m_arrColumns[iCol].Width;
            }

            // After the loop dLeft is the right edge of the last column, so this zone resizes the
            // last column.
            ptStart = new Point(dLeft - 2, MIN_VALUE);
            ptEnd = new Point(dLeft + 2, m_iColHeaderHeight);
            
            area = new Rect(ptStart, ptEnd);

            if (area.Contains(pos))
            {
                m_iCurrentColumn = iCol - 1;
                this.Cursor = Cursors.SizeWE;
                m_SelectedArea = Area.Resize;
            }
        }

        /// <summary>
        /// Returns default font for grid
        /// </summary>
        private FontClass DefualtFont()
        {
            return new FontClass() { FontFamily = "Segoe UI", FontSize = 11, FontStyle = (short)0, FontWeight = (short)0, Background = -1, Foreground = -16777216};
        }

        /// <summary>
        /// Tests weather supplied text can be considered as numeric
        /// </summary>
        private bool IsNumeric(string strValue)
        {
            // Accepts only the digits 0–9 and '.'. A sign, a space or a group separator makes the
            // text non-numeric, and so does null or empty text.
            int iIndex = 0;
            if(strValue == null || strValue.Length == 0) return false;

            for (iIndex = 0; iIndex < strValue.Length; iIndex++)
            {
                if (strValue[iIndex] < 0x30 || strValue[iIndex] > 0x39)
                    if (strValue[iIndex] != 0x2E) 
                        return false;
            }

            return true;
        }

        private void SetMaxTextWidth()
        {
            // Runs once, because m_bColumnAdjust is set after the first change. A call before
            // layout (ActualWidth 0) does nothing and leaves the flag clear. Column 0 gets two
            // thirds of the width less 25, and any other column one third less 25; at ActualWidth
            // 600 that is 375 or 175.
            if (m_iCurrentColumn >= 0 && m_iCurrentColumn < m_arrColumns.Count && this.ActualWidth > 0 && m_bColumnAdjust == false)
            {
                if ((m_iCurrentColumn == 0))
                {
                    m_arrColumns[m_iCurrentColumn].Width = ((this.ActualWidth * 2) / 3) - 25;
                }
                else
                {
                    m_arrColumns[m_iCurrentColumn].Width = (this.ActualWidth / 3) - 25;
                }
                m_bColumnAdjust = true;
            }
        }

        /// <summary>
        /// Sets max text width for selected column to show all data in that column without cut off.
        /// also sets maximum width required to show tree nodes
        /// </summary>
        private void SetMaxTextWidth1()
        {
            int iIndex = 0;
            string strColummnValues = string.Empty, strHeaderText = string.Empty;
            double dMaxWidth = 0, dColumnWidth = 0;
            FormattedText formattedText = null;
            ColumnDetails cd = null;
            if (m_arrData == null) 
                return;

            if (m_iCurrentColumn >= 0 && m_iCurrentColumn < m_arrColumns.Count)
            {
                cd = m_arrColumns[m_iCurrentColumn];
                if (cd.ColumnFormatting == null) cd.ColumnFormatting = DefualtFont();
                for (iIndex = 0; iIndex < m_arrData.Count; iIndex++)
                {
                    formattedText = new FormattedText(m_arrData[iIndex].ColumnValues[m_iCurrentColumn], System.Globalization.CultureInfo.CurrentCulture,
                            System.Windows.FlowDirection.LeftToRight, new Typeface(
                            new System.Windows.Media.FontFamily(cd.ColumnFormatting.FontFamily),
                                cd.ColumnFormatting.FontStyle == (short)0
                                    ? System.Windows.FontStyles.Normal
                                    : System.Windows.FontStyles.Italic,
                                cd.ColumnFormatting.FontWeight == (short)0
                                    ? System.Windows.FontWeights.Regular
                                    : System.Windows.
                                        FontWeights.Bold, new System.Windows.FontStretch()), 
                            cd.ColumnFormatting.FontSize, Brushes.Black); 

                    if ( dMaxWidth < formattedText.Width) dMaxWidth = formattedText.Width;
                }

                if (m_arrColumns[m_iCurrentColumn].HeaderText.Length > strHeaderText.Length)
                    strHeaderText = m_arrColumns[m_iCurrentColumn].HeaderText;

                // Widens the column to the widest value plus indentation for the deepest level;
                // the column is never narrowed.
                dColumnWidth = dMaxWidth + (m_iMaxLevel * TAB_PIXEL);
                if (dColumnWidth > m_arrColumns[m_iCurrentColumn].Width) m_arrColumns[m_iCurrentColumn].Width = dColumnWidth;
            }
        }

        /// <summary>
        /// Re arrange mster data as per Id's and parent Id's, to add them in tree structure and arrange accordingly
        /// </summary>
        private void ReArrangeData()
        {
            // Rebuilds m_arrData in tree order. A row with ParentId 0 is appended as a root. Any
            // other row is inserted directly after its parent, and that parent must already be in
            // the new list; a row whose parent is not yet placed is not carried over. Because each
            // child goes in right after its parent, siblings end up in reverse input order: parent
            // P followed by A then B gives P, B, A.
            int iIndex = 0, iRow = 0;
            byte iLevel = 0;
            int iParentMasterId = 0;

            List<FMasterData> arrData = new List<FMasterData>();
            for (iIndex = 0; iIndex < m_arrData.Count; iIndex++)
            {
                iParentMasterId = m_arrData[iIndex].ParentId;
                //This is parent item
                if (m_arrData[iIndex].ParentId == 0)
                {
                    arrData.Add(m_arrData[iIndex]);
                    continue;
                }

                //Add it next to parent item if parent id already available in new list
                for (iRow = 0; iRow < arrData.Count; iRow++)
                {
                    if (arrData[iRow].MasterId == m_arrData[iIndex].ParentId)
                    {
                        iLevel = 0;
                        for (int i = 0; i < m_arrData.Count; i++)
                        {
                            if (m_arrData[i].MasterId == iParentMasterId)
                            {
                                // The level is one more than the parent's, read from the same
                                // object already placed, so a parent at Level 1 gives its child
                                // Level 2. A root keeps the Level it came with.
                                iLevel = (byte)(m_arrData[i].Level + 1);
                                break;
                            }
                        }
                        m_arrData[iIndex].Level = iLevel;
                        arrData.Insert(iRow + 1, m_arrData[iIndex]);
                        break;
                    }
                }
            }

            m_arrData.Clear();
            m_arrData.AddRange(arrData);
            if (m_arrData.Count > 0)
                m_iMaxLevel = m_arrData.Max(p => p.Level);

            // Column 0 is chosen so the one-time width adjustment applies to the tree column.
            m_iCurrentColumn = 0;
            SetMaxTextWidth();  

        } 

        /// <summary>
        /// When user double click a cell or select a row and press space key. then 
        /// group of items be expanded or collapsed based on last state
        /// </summary>
        private void SelectGroupItem()
        {
            int iIndex = 0;
            byte iLevel = 0;
            bool bLastState = false;

            // Does nothing when the cursor is past the last loaded row.
            if (m_arrData != null && m_iCurrentRowIndex + m_iCurrentRow >= 0 && m_arrData.Count > m_iCurrentRowIndex + m_iCurrentRow)
            {
                //Select or Deselected last state of current item
                bLastState = m_arrData[m_iCurrentRowIndex + m_iCurrentRow].IsSelected;
                // Toggles the row under the cursor; m_iCurrentRowIndex + m_iCurrentRow is its
                // index in m_arrData. Descendants then take the group's new state, whatever state
                // each had before.
                m_arrData[m_iCurrentRowIndex + m_iCurrentRow].IsSelected = !bLastState;

                //if current item is a group, then Select or unselect all child nodes of it
                if (m_arrData[m_iCurrentRowIndex + m_iCurrentRow].IsGroup == true)
                {
                    iLevel = m_arrData[m_iCurrentRowIndex + m_iCurrentRow].Level;
                    // Descendants are the unbroken run after the group whose Level is deeper than
                    // the group's. This relies on ReArrangeData having put every child right after
                    // its parent. The first row at the same or a shallower level ends the run.
                    for (iIndex = m_iCurrentRowIndex + m_iCurrentRow + 1; iIndex < m_arrData.Count; iIndex++)
                    {
                        if (m_arrData[iIndex].Level <= iLevel) break;
                        m_arrData[iIndex].IsSelected = !bLastState;
                    }
                }
            }
        }

        /// <summary>
        /// To Select masters by default which are already added for this layoutid
        /// </summary>
        /// <param name="iMasterId">Master Id to be selected by default</param>
        private void SelectMaster(int iMasterId)
        {
            int iIndex = 0;

            // A loaded match becomes the top row with the cursor on it. If there is none, the page
            // holding that master is requested by id and the search is repeated. An id below 0
            // does nothing.
            if (m_arrData != null && iMasterId > -1)
            {
                for (iIndex = 0; iIndex < m_arrData.Count; iIndex++)
                {
                    if (m_arrData[iIndex].MasterId == iMasterId)
                    {
                        m_iCurrentRowIndex = iIndex;
                        m_iCurrentRow = 0;
                        this.InvalidateVisual();
                        break;
                    }
                }

                if (iIndex >= m_arrData.Count)
                {
                    LoadMasterData(iMasterId);

                    for (iIndex = 0; iIndex < m_arrData.Count; iIndex++)
                    {
                        if (m_arrData[iIndex].MasterId == iMasterId)
                        {
                            m_iCurrentRowIndex = iIndex;
                            m_iCurrentRow = 0;
                            this.InvalidateVisual();
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Get all selected master in grid
        /// </summary>
        /// <returns>IdName collection of selected master</returns>
        private IdNamePair[] GetSelectedMasters()
        {
            int i = 0, j = 0;
            if (m_arrSelectedMasters == null) 
                m_arrSelectedMasters = new List<IdNamePair>();

            if (m_arrData != null)
            {
                // Copies the tick state of every loaded row into the full id list fetched with the
                // first page, matched by MasterId and stored in Tag. A loaded master not in that
                // list is appended, with its first column value as the name. Masters never loaded
                // keep their Tag, so CheckAllMaster also reaches them.
                for (i = 0; i < m_arrData.Count; i++)
                {
                    for (j = 0; j < m_arrSelectedMasters.Count; j++)
                    {
                        if (m_arrData[i].MasterId == m_arrSelectedMasters[j].ID)
                        {
                            m_arrSelectedMasters[j].Tag = m_arrData[i].IsSelected;
                            break;
                        }
                    }

                    if (j >= m_arrSelectedMasters.Count) 
                        m_arrSelectedMasters.Add(new IdNamePair(m_arrData[i].MasterId, m_arrData[i].ColumnValues[0], m_arrData[i].IsSelected));
                }
            }

            // Only entries whose Tag converts to true are returned.
            return m_arrSelectedMasters.Where(p => Convert.ToBoolean(p.Tag)).ToArray();
        }

        /// <summary>
        /// Select master in the data grid to highlight them
        /// </summary>
        /// <param name="arrSelectedMasters">List of master Id's to highlight</param>
        private void SetSelectedMasters(IdNamePair[] arrSelectedMasters)
        {
            int i = 0, j = 0;
            if (m_arrData != null)
            {
                // Only loaded rows are changed. Ids that match no loaded row are ignored, and rows
                // not named in the array keep their current state.
                for (i = 0; i < m_arrData.Count; i++)
                    for (j = 0; j < arrSelectedMasters.Length; j++)
                        if (m_arrData[i].MasterId == arrSelectedMasters[j].ID)
                        {
                            m_arrData[i].IsSelected = Convert.ToBoolean(arrSelectedMasters[j].Tag);
                            break;
                        }
            }
        }

        /// <summary>
        /// Load layout based on given LayoutId
        /// </summary>
        private void LoadLayout()
        {
            if (m_iLayoutId > 0 && GlobalPref.Url != null)
            {
                try
                {
                    InitializeColumns((FMasterLayout[])GlobalPref.CallServeRequest(CommonMethods.GetMasterLayout, m_iLayoutId));
                }
                catch (Exception ex)
                {
                    General.TraceError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Load FMasterData based on given MasterTypeId
        /// </summary>
        private void LoadMasterData(int iMasterId)
        {
            MasterFields objMasterFields = null;
            FMasterDataPage objMasterData = null;
            // Nothing is requested once the server has reported the last record, until
            // InitializeColumns clears m_bEndOfRecord.
            if (m_bEndOfRecord == false && m_iMasterTypeId > 0 && GlobalPref.Url != null)
            {
                try
                {
                    // The full id list for the type and filter is fetched only with the first
                    // page. It backs TotalMasters and the selection state of masters that are not
                    // loaded.
                    if (m_iCurrentPage == 0)
                    {
                        m_arrSelectedMasters = new List<IdNamePair>();
                        m_arrSelectedMasters.AddRange((IdNamePair[])GlobalPref.CallServeRequest(CommonMethods.GetMasterDataIds, m_iMasterTypeId, m_strFilter));
                        m_iTotalMasters = m_arrSelectedMasters.Count;
                    }

                    objMasterFields = new MasterFields();
                    objMasterFields.MasterTypeId = m_iMasterTypeId;
                    objMasterFields.LanguageId = GlobalPref.LanguageId;
                    objMasterFields.ExtraFields = m_strExtraFields;
                    objMasterFields.CurrentPage = m_iCurrentPage;
                    // Page size is the number of rows that fit on screen, so it stays 0 until the
                    // first SizeChanged sets m_iTotalRows.
                    objMasterFields.RowsPerPage = m_iTotalRows;
                    // -1 asks for a plain page; SelectMaster passes a real id to bring that master
                    // in.
                    objMasterFields.MasterId = iMasterId;
                    // An empty filter is sent as null; any other filter is sent with a leading "
                    // AND ", so "x = 1" becomes " AND x = 1".
                    objMasterFields.Filter = string.IsNullOrEmpty(m_strFilter) ? null : string.Format(" AND {0}", m_strFilter);
                    objMasterData = ((FMasterDataPage)GlobalPref.CallServeRequest(CommonMethods.GetMasterData, objMasterFields));
                    m_bEndOfRecord = objMasterData.IsEndOfRecord;
                    // Each page is appended to what is already loaded after dropping masters
                    // already present. The whole list is then reordered, so a child can join a
                    // parent that came on an earlier page.
                    m_arrData.AddRange(GetDistinctMasters(objMasterData.FMasterData));
                    //Re arrange data 
                    ReArrangeData();

                    m_bDataLoaded = true;
                    this.InvalidateVisual();
                }
                catch (Exception ex)
                {
                    General.TraceError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Initialize column from FLayout
        /// </summary>
        private void InitializeColumns(FMasterLayout[] arrLayout)
        {
            int iIndex = 0;
            // Clearing the data and m_bEndOfRecord lets the next LoadMasterData start over with
            // the new columns.
            m_arrColumns.Clear();
            if (m_arrData != null) m_arrData.Clear();
            m_bEndOfRecord = false;
            m_iCurrentPage = 0;
            m_iCurrentRowIndex = 0;
            // With no layout, Name takes the control width less 165 and Code takes 165 (2 × 80 +
            // 5); a control 500 wide gives 335 and 165. Before layout the Name width is negative,
            // and AddColumn replaces it with 80.
            if (arrLayout == null)
            {
                AddColumn(new ColumnDetails()
                {
                    Name = "sName",
                    HeaderText = "Name",
                    Width = this.ActualWidth - ((2 * DEFUALT_WIDTH) + TEXT_MARRGIN)
                });
                AddColumn(new ColumnDetails()
                {
                    Name = "sCode",
                    HeaderText = "Code",
                    Width = (2 * DEFUALT_WIDTH) + TEXT_MARRGIN
                });
            }
            else
            {

                for (iIndex = 0; iIndex < arrLayout.Length; iIndex++)
                {
                    AddColumn(new ColumnDetails()
                    {
                        Name = arrLayout[iIndex].Name,
                        HeaderText = arrLayout[iIndex].AliasName,
                        Width = arrLayout[iIndex].ColumnWidth
                    });
                }
            }

            // The column names are sent to the server as a comma list, e.g. "sName,sCode" for the
            // default columns.
            m_strExtraFields = string.Empty;
            for (iIndex = 0; iIndex < Columns.Count; iIndex++)
                m_strExtraFields += string.Format("{0}{1}", iIndex > 0 ? "," : string.Empty, Columns[iIndex].Name);

            SetMaxTextWidth();
        }

        /// <summary>
        /// Control Loaded
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Default columns are built here only when no data has come in yet; ActualWidth is
            // known by this point.
            if (!m_bDataLoaded) InitializeColumns(null);
        }

        /// <summary>
        /// Next or next pages and requests for next page
        /// </summary>
        private bool IsEndOfPageReached(int iCurrentRow)
        {
            if (m_arrData != null && m_arrData.Count > 0)
            {
                //Load another page
                if (((iCurrentRow + m_iCurrentRowIndex) >= m_arrData.Count) && m_bEndOfRecord == false)
                {
                    m_iCurrentPage++;
                    LoadMasterData(-1);
                }

                //When end of page reached
                if (m_iCurrentRowIndex > m_arrData.Count)
                {
                    m_iCurrentRowIndex -= m_iTotalRows;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets new masters from masters datapage which are not in master data already
        /// </summary>
        private FMasterData[] GetDistinctMasters(FMasterData[] arrData)
        {
            int iIndex, jindex;
            List<FMasterData> arrFMasterData = new List<FMasterData>();
            arrFMasterData.AddRange(arrData);

            // Removes from the incoming page each master already loaded, matched by MasterId. Only
            // the first match for each loaded row is removed.
            for (iIndex = 0; iIndex < m_arrData.Count; iIndex++)
            {
                for (jindex = 0; jindex < arrFMasterData.Count; jindex++)
                {
                    if (m_arrData[iIndex].MasterId == arrFMasterData[jindex].MasterId)
                    {
                        arrFMasterData.RemoveAt(jindex);
                        break;
                    }
                }
            }

            return arrFMasterData.ToArray();
        }
        #endregion
    }
}
