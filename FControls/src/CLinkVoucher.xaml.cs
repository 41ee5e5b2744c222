/*
 * Shows the records linked to BodyId as a left-to-right graph. Each FLinkData is placed in the
 * column of its Level, spread evenly down that column and joined by a line to its parent node.
 * Changing BodyId calls LoadLinkData, which fetches the records through
 * GlobalPref.CallServeRequest, then requests a redraw. OnRender rebuilds m_arrNodeArea with each
 * node's type, voucher number and centre, and the parent lookup and the mouse handlers both search
 * that list. A single click highlights every node of the clicked type and raises OnNodeClick; a
 * double click raises OnNodeDoubleClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// Interaction logic for LinkControl.xaml
    /// </summary>
    public partial class LinkControl : UserControl
    {
        public static readonly System.Windows.DependencyProperty BodyIdProperty =
             System.Windows.DependencyProperty.Register(
                 "BodyId",
                 typeof(int),
                 typeof(LinkControl),
                 new System.Windows.PropertyMetadata(0,
                 new System.Windows.PropertyChangedCallback(OnBodyIdPropertyChanged)));

        /// <summary>
        /// WPF calls this only when the value actually changes, so assigning the same BodyId again
        /// does not reload the data.
        /// </summary>
        protected static void OnBodyIdPropertyChanged(System.Windows.DependencyObject sender,
                System.Windows.DependencyPropertyChangedEventArgs e)
        {
            //Convert the Object into our custom LinkControl object.
            LinkControl _uc = sender as LinkControl;
            
            // Every change to BodyId reloads data from the server; the control is then redrawn
            // with the new data.
            if (e.NewValue != null)
            {
                _uc.LoadLinkData();
                _uc.InvalidateVisual();
            }
        }

        /// <summary>
        /// Convert.ToInt32 reads back the stored value, which the metadata defaults to 0.
        /// </summary>
        public int BodyId
        {
            get { return Convert.ToInt32(this.GetValue(LinkControl.BodyIdProperty)); }
            set { this.SetValue(LinkControl.BodyIdProperty, value); }
        }

        #region Event Handler

        /// <summary>
        /// The mouse handler raises this directly, with the clicked node's IdNamePair as sender (ID
        /// = voucher type, Name = voucher number, Tag = centre Point) and the MouseButtonEventArgs;
        /// NodeClick raises it with the control as sender instead.
        /// </summary>
        public delegate void NodeClickEventHandler(object sender, EventArgs e);	// Delegate
        public event NodeClickEventHandler OnNodeClick;				// Event
        protected virtual void NodeClick(EventArgs e)		// Protected virtual method
        {												
            if (OnNodeClick != null)			// Invokes the delegates
                OnNodeClick(this, e);				 
        }

        public delegate void NodeDoubleClickEventHandler(object sender, EventArgs e);	// Delegate
        public event NodeDoubleClickEventHandler OnNodeDoubleClick;			    // Event
        protected virtual void NodeDoubleClick(EventArgs e)		// Protected virtual method
        {												
            if (OnNodeDoubleClick != null)					// Invokes the delegates
                OnNodeDoubleClick(this, e);	
        }

        #endregion

        /// <summary>
        /// Circle radius of each node. Hit testing uses an 8×8 square around the centre, so only
        /// the inner part of the 16-wide circle responds.
        /// </summary>
        private const int RADIUS = 8;
        /// <summary>
        /// Voucher type of the selected node, compared with each node's type in DrawNode; 0
        /// highlights nothing unless some node has type 0.
        /// </summary>
        private int m_iCurrentNode = 0;
        private FLinkData[] m_arrLinkData = null;
        /// <summary>
        /// Sent as the third element of the server request, after BodyId.
        /// </summary>
        private string m_sVoucherNo = string.Empty;
        private Brush m_bBase;
        private Brush m_bLink;
        /// <summary>
        /// Rebuilt on every render; each entry's ID is the voucher type, Name is the voucher number
        /// and Tag is the node's centre Point.
        /// </summary>
        private List<IdNamePair> m_arrNodeArea;

        public LinkControl()
        {
            InitializeComponent();

            // m_bBase fills ordinary nodes and every connecting line; m_bLink fills the selected
            // node's circle, which also gets a green outline.
            m_bBase = new LinearGradientBrush
            {
                StartPoint = new Point(0.5, 0),
                EndPoint = new Point(0.5, 1),
                GradientStops = new GradientStopCollection
                {
                    new GradientStop { Color = Color.FromArgb(255, 195, 227, 252), Offset = 0.046 },
                    new GradientStop { Color = Color.FromArgb(255, 192, 222, 246), Offset = 0.996 },
                    new GradientStop { Color = Color.FromArgb(255, 61, 133, 194), Offset = 0.876 },
                    new GradientStop { Color = Color.FromArgb(255, 62, 144, 204), Offset = 0.883 },
                    new GradientStop { Color = Color.FromArgb(255, 178, 205, 225), Offset = 0.089 }
                }
            };

            m_bLink = new LinearGradientBrush
            {
                StartPoint = new Point(0.5, 0),
                EndPoint = new Point(0.5, 1),
                GradientStops = new GradientStopCollection
                {
                    new GradientStop { Color = Color.FromArgb(255, 195, 227, 252), Offset = 0.5 },
                    new GradientStop { Color = Color.FromArgb(255, 192, 222, 246), Offset = 0.5 },
                    new GradientStop { Color = Color.FromArgb(255, 61, 133, 194), Offset = 0.5 },
                    new GradientStop { Color = Color.FromArgb(255, 62, 144, 204), Offset = 0.5 },
                    new GradientStop { Color = Color.FromArgb(255, 178, 205, 225), Offset = 0.5 }
                }
            };
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            FLinkData[] arrLevelData = new FLinkData[0];
            int iColumn = 0, iLevel = 0, iY = 0;
            double dX = 0, dY = 0, dColumnGap = 0, dRowGap = 0;
            double dParent = 0;
            Point ptParent = new Point(0, 0);

            m_arrNodeArea = new List<IdNamePair>();

            if (m_arrLinkData != null && m_arrLinkData.Length > 0)
            {
                // One column per level from 0 to the highest Level. A level with no records leaves
                // an empty column, and negative levels are never drawn.
                iColumn = m_arrLinkData.Max<FLinkData>(p => p.Level) + 1;
                dColumnGap = (iColumn > 0 ? (this.ActualWidth / iColumn) : this.ActualWidth);

                for (iLevel = 0; iLevel < iColumn; iLevel++)
                {
                    // dX advances half a column before and after each level, so column centres sit
                    // at (level + 0.5) × width / columns: 600 wide with levels 0–2 gives 100, 300
                    // and 500.
                    dX += dColumnGap / 2;
                    dY = 0;

                    arrLevelData = m_arrLinkData.Where<FLinkData>(p => p.Level == iLevel).ToArray<FLinkData>();
                    // Rows follow the same half-step pattern: four records in a 400-high control
                    // get Y 50, 150, 250 and 350.
                    dRowGap = (arrLevelData.Length > 0 ? (this.ActualHeight / arrLevelData.Length) : this.ActualHeight);

                    for (iY = 0; iY < arrLevelData.Length; iY++)
                    {
                        dY += dRowGap / 2;

                        DrawNode(dc, new Point(dX, dY), arrLevelData[iY].BaseVoucherName, arrLevelData[iY].BaseVoucherType, arrLevelData[iY].BaseVoucherNo);

                        // The parent is the first node already drawn whose type equals
                        // ParentVoucherType, so it is found only if it was placed in an earlier
                        // column or earlier in this one. Otherwise (0,0) comes back and no line is
                        // drawn.
                        ptParent = GetParentPoint(arrLevelData[iY].ParentVoucherType); //located parent if it have then draw line between that parent
                        if (ptParent.X != 0 && ptParent.Y != 0)
                            DrawLine(dc, new Point(dX, dY), ptParent);

                        dY += dRowGap / 2;
                    }

                    dX += dColumnGap / 2;
                }
            }
        }

        private void DrawNode(DrawingContext dc, Point ptLocation, string strName, int iVTType, string sVoucherNo)
        {
            IdNamePair id = null;

            if (iVTType == m_iCurrentNode)
                dc.DrawEllipse(m_bLink, new System.Windows.Media.Pen(Brushes.LimeGreen, 1), new Point(ptLocation.X, ptLocation.Y), RADIUS, RADIUS);
            else
                dc.DrawEllipse(m_bBase, null, new Point(ptLocation.X, ptLocation.Y), RADIUS, RADIUS);
            
            // The label "Name: VoucherNo" starts 20 left of the centre and 8 below it, at the
            // circle's bottom edge.
            dc.DrawText(GetText(string.Format("{0}: {1}", strName, sVoucherNo)), new Point(ptLocation.X - 20, ptLocation.Y + 8));

            // calculations for hover and click events
            id = new IdNamePair();
            // The stored centre is what GetSelectedNode and GetParentPoint read back, so it has to
            // be the point the circle was drawn at.
            id.ID = iVTType;
            id.Name = sVoucherNo;
            id.Tag = ptLocation;
            m_arrNodeArea.Add(id);
        }

        private void DrawLine(DrawingContext dc, Point ptStart, Point ptEnd)
        {
            // Shifts each end by RADIUS so the line starts at the child circle's left edge and
            // ends at the parent's right edge, which fits a parent in a column to the left.
            ptStart.X -= RADIUS;
            ptEnd.X += RADIUS;

            dc.DrawLine(new System.Windows.Media.Pen(m_bBase, 2), ptStart, ptEnd);
        }

        private void ScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The selection is cleared on every press, but only a single click on a node redraws,
            // so clicking empty space keeps the old highlight until the next render. A double
            // click arrives as a press with ClickCount 1 and then one with ClickCount 2, so
            // OnNodeClick fires before OnNodeDoubleClick.
            m_iCurrentNode = 0;
            // The pointer position is taken relative to mainCanvas and matched against the centres
            // stored by the last render.
            int iNodeIndex = GetSelectedNode(e.GetPosition(mainCanvas));

            if (e.ClickCount == 1 && iNodeIndex > -1 && iNodeIndex < m_arrNodeArea.Count)
            {
                m_iCurrentNode = m_arrNodeArea[iNodeIndex].ID;
                this.InvalidateVisual();
                if (OnNodeClick != null)
                    OnNodeClick(m_arrNodeArea[iNodeIndex], e);
            }

            if (e.ClickCount == 2 && iNodeIndex > -1 && iNodeIndex < m_arrNodeArea.Count)
            {
                if (OnNodeDoubleClick != null)
                    OnNodeDoubleClick(m_arrNodeArea[iNodeIndex], e);
            }
        }

        private void m_scrollBar_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Hovering updates m_iCurrentNode and the cursor but does not redraw, so the highlight
            // changes only when something else triggers a render.
            m_iCurrentNode = 0;
            int iNodeIndex = GetSelectedNode(e.GetPosition(mainCanvas));

            if (iNodeIndex > -1 && iNodeIndex < m_arrNodeArea.Count)
            {
                m_iCurrentNode = m_arrNodeArea[iNodeIndex].ID;
                this.Cursor = Cursors.Hand;
            }
            else
                this.Cursor = Cursors.Arrow;
        }

        public void LoadLinkData()
        {
            try
            {
                // The request is an object array of the method, BodyId and the voucher number. The
                // result is cast to FLinkData[], so a result of another type throws
                // InvalidCastException and lands in the catch. On any failure the message is shown
                // and the previous data stays.
                m_arrLinkData = (FLinkData[])GlobalPref.CallServeRequest(new object[] { CommonMethods.FetchLinkedRecord, BodyId, m_sVoucherNo });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The text is created at size 32, but SetFontSize and the other setters cover the whole
        /// string, so it draws as size 10 light black Verdana and wraps at 300 wide.
        /// </summary>
        private static System.Windows.Media.FormattedText GetText(string strText)
        {
            if (strText == null)
                strText = string.Empty;

            FormattedText fTxt = new FormattedText(strText,
                        System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                        FlowDirection.LeftToRight,
                        new Typeface("Verdana"),
                        32,
                        Brushes.Black);

            fTxt.MaxTextWidth = 300;
            fTxt.MaxTextHeight = 240;

            fTxt.SetFontSize(10, 0, strText.Length);
            fTxt.SetFontWeight(FontWeights.Light, 0, strText.Length);
            fTxt.SetForegroundBrush(new LinearGradientBrush(Colors.Black, Colors.Black, 90), 0, strText.Length);
            fTxt.SetFontStyle(FontStyles.Normal, 0, strText.Length);

            return fTxt;
        }

        /// <summary>
        /// Returns the index of the first node whose 8×8 square around its centre contains pt, or
        /// -1; a node at (100,50) answers for X 96–104 and Y 46–54.
        /// </summary>
        private int GetSelectedNode(Point pt)
        {
            Rect rect;
            Point ptLocation = new Point(0, 0);

            for (int k = 0; k < m_arrNodeArea.Count; k++)
            {
                ptLocation = (Point)m_arrNodeArea[k].Tag;
                ptLocation.X -= RADIUS / 2.0;
                ptLocation.Y -= RADIUS / 2.0;

                rect = new Rect(ptLocation, new System.Windows.Size(RADIUS , RADIUS));
                if (rect.Contains(pt))
                    return k;
            }

            return -1;
        }

        /// <summary>
        /// Returns the centre of the first node with the given type, or (0,0) as the not-found
        /// value that OnRender checks.
        /// </summary>
        private Point GetParentPoint(int iVType)
        {
            for (int k = 0; k < m_arrNodeArea.Count; k++)
            {
                if (m_arrNodeArea[k].ID == iVType)
                    return (Point)m_arrNodeArea[k].Tag;
            }

            return new Point(0, 0);
        }
    }
}
