/*
 * Draws a voucher link diagram. The current voucher sits in the middle as an icon, its previous
 * vouchers fan out on the left and its next vouchers on the right, each side showing at most
 * MAX_VOUCHER nodes and each node joined to the current one by a line. OnRender paints the
 * background through DrawMainGrid, places the current node, then lets DrawOtherNodes spread each
 * side vertically. DrawVoucherNode draws every icon and label and records its hit rectangle in
 * m_arrImageRect. OnMouseLeftButtonDown reads that list on a double click and raises
 * NodeDoubleClick, first opening wndVoucherList when the overflow node is hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Focus.Common.DataStructs;

namespace FControls
{
    public class CLinkVoucher : Canvas
    {
        /// <summary>
        /// Subscribers get the control as sender and an IdNamePair whose Name is the label text as
        /// displayed, which may be the abbreviation rather than the full name.
        /// </summary>
        public delegate void NodeClickEventHandler(object sender, IdNamePair e);	// Delegate
		public event NodeClickEventHandler NodeDoubleClick;			    // Event

		/// <summary>
		/// Chooses the icon and where the label sits relative to the node; Previous also
		/// right-aligns its label so it ends against the icon.
		/// </summary>
		private enum VoucherNodeType : byte { Previous, Current, Next };
        private const int FONT_SIZE = 11;

        /// <summary>
        /// Hit-test list rebuilt on every render, with one entry per drawn icon: the voucher ID,
        /// the displayed label and the icon's Rect in Tag. IDs -1 and -2 mark the overflow node on
        /// the next and previous side.
        /// </summary>
        private List<IdNamePair> m_arrImageRect = null;
        private IdNamePair[] m_arrPrevVouchers = null;
        private IdNamePair[] m_arrNextVouchers = null;
        private IdNamePair m_objCurrentVoucher = null;
        private IdNamePair m_objBaseVoucher = null;
        private Brush m_brBackground = null;
        private Brush m_brForeground = null;
        private Pen m_pnBorder = null;
        private Brush m_brLine = null;

        private double THICKNESS = 2; // line thickness
        /// <summary>
        /// Used as the side length of the square icon rather than a radius: a node at (55,100) gets
        /// a 20×20 icon from (45,90) to (65,110).
        /// </summary>
        private double RADIUS = 20; // diameter of node
        private double MARGIN = 50; // margin of node
        /// <summary>
        /// When a side has more entries than this, the last visible slot becomes the "....."
        /// overflow node, which opens the full list of that side.
        /// </summary>
        private int MAX_VOUCHER = 5; // maximum child that display at left/right of main node

        private bool m_bShowAbbr = true;

        public CLinkVoucher()
        {
            // TryFindResource returns null for a missing key instead of throwing, so a missing
            // resource leaves the matching brush or pen brush null.
            m_brBackground = TryFindResource("FGrdHeader") as Brush;
            m_pnBorder = new System.Windows.Media.Pen(TryFindResource("RGridHeaderBorder") as Brush, 0.5);
            m_brForeground = TryFindResource("TextBrushBlack") as Brush;
            m_brLine = TryFindResource("RGridRowSelectedBorder") as Brush;

            m_arrImageRect = new List<IdNamePair>();
        }

        #region Properties

        /// <summary>
        /// Setting the voucher arrays or CurrentVoucher does not request a redraw; only
        /// BaseVoucherDetail calls InvalidateVisual, so a change to these shows on the next render.
        /// </summary>
        public IdNamePair[] PreviousVouchers
        {
            get { return m_arrPrevVouchers; }
            set { m_arrPrevVouchers = value; }
        }

        public IdNamePair[] NextVouchers
        {
            get { return m_arrNextVouchers; }
            set { m_arrNextVouchers = value; }
        }

        public IdNamePair CurrentVoucher
        {
            get { return m_objCurrentVoucher; }
            set { m_objCurrentVoucher = value; }
        }

        /// <summary>
        /// The base voucher's Name is drawn as an extra multi-line note under whichever node
        /// carries the same ID.
        /// </summary>
        public IdNamePair BaseVoucherDetail
        {
            get { return m_objBaseVoucher; }
            set { m_objBaseVoucher = value; InvalidateVisual(); }
        }

        /// <summary>
        /// When true, a node whose Tag converts to a non-empty string shows that string instead of
        /// Name. The current node's label also shifts left by MARGIN/6 instead of MARGIN/3.
        /// </summary>
        public bool IsShowAbbreviation
        {
            get { return m_bShowAbbr; }
            set { m_bShowAbbr = value; }
        }

		public void OnNodeDoubleClick(IdNamePair e)
		{														// for raising the event
			if (NodeDoubleClick != null)					// Invokes the delegates
				NodeDoubleClick(this, e);	
		}
        #endregion

        protected override void OnRender(DrawingContext g)
        {
            base.OnRender(g);
            // Cleared first so the hit list holds only what this pass draws; otherwise rectangles
            // from an earlier layout would still catch clicks.
            m_arrImageRect.Clear();

            Point ptcurrent;
            Point pt = ptcurrent = DrawMainGrid(g);

            if (m_objCurrentVoucher != null)
            {
                if (((m_arrPrevVouchers != null && m_arrPrevVouchers.Length > 0) || (m_arrNextVouchers != null && m_arrNextVouchers.Length > 0)))
                {
                    // With only one side populated, the current node moves to the edge of the
                    // empty side so the one-sided fan gets the full width. It sits at X = MARGIN
                    // with no previous vouchers, and at ActualWidth - MARGIN with no next
                    // vouchers. With both sides or neither it stays centred.
                    if (m_arrPrevVouchers == null || m_arrPrevVouchers.Length == 0)
                        ptcurrent = new Point(MARGIN, ptcurrent.Y);
                    else if (m_arrNextVouchers == null || m_arrNextVouchers.Length == 0)
                        ptcurrent = new Point(ActualWidth - MARGIN, ptcurrent.Y);
                }

                DrawVoucherNode(m_objCurrentVoucher, ptcurrent, VoucherNodeType.Current, g);
            }

            if (m_arrPrevVouchers != null && m_arrPrevVouchers.Length > 0)
            {
                // The previous column sits at X = MARGIN + RADIUS/4, which is 55 with the
                // defaults.
                pt = new Point(MARGIN + RADIUS/4, ptcurrent.Y);
                DrawOtherNodes(m_arrPrevVouchers, ptcurrent, pt, VoucherNodeType.Previous, g);
            }

            if (m_arrNextVouchers != null && m_arrNextVouchers.Length > 0)
            {
                // Mirrors the previous column about the current node: 2·X − 55, or ActualWidth −
                // 55 when the node is centred. With no previous vouchers the current node sits at
                // X = 50, which would put this column at 45, left of it, so the column moves to
                // ActualWidth − MARGIN instead.
                pt = new Point((ptcurrent.X * 2) - MARGIN - RADIUS / 4, ptcurrent.Y);
                if (m_arrPrevVouchers == null || m_arrPrevVouchers.Length == 0)
                    pt = new Point(ActualWidth - MARGIN, ptcurrent.Y);

                DrawOtherNodes(m_arrNextVouchers, ptcurrent, pt, VoucherNodeType.Next, g);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A ClickCount of 2 or more counts as a double click; single clicks do nothing here.
            if (e.ClickCount >= 2)
            {
                wndVoucherList voucherLst = null;
                Point pt = e.GetPosition(this);
                // A 1×1 rect at the pointer is tested against each stored icon rectangle; the
                // first match in draw order wins and the loop stops.
                Rect ptHover = new Rect(pt, new System.Windows.Size(1, 1));

                for (byte by = 0; by < m_arrImageRect.Count; by++)
                {
                    if (((System.Windows.Rect)m_arrImageRect[by].Tag).Contains(ptHover))
                    {
                        if (m_arrImageRect[by].ID <= -1)	// more node clicked
                        {
                            voucherLst = new wndVoucherList();
                            // DrawVoucherNode writes -1 for the next side and -2 for the previous
                            // side, so the dialog receives the whole array of the clicked side.
                            voucherLst.Vouchers = m_arrImageRect[by].ID == -1 ? m_arrNextVouchers : m_arrPrevVouchers;

                            // NodeDoubleClick is raised only when the dialog returns true, and
                            // then with the dialog's CurrentVoucher as argument.
                            if (voucherLst.ShowDialog() == true)
                                OnNodeDoubleClick(voucherLst.CurrentVoucher);
                            break;
                        }
                        else
                        {
                            // A new pair is built from the stored ID and the displayed label, so
                            // Name may be the abbreviation rather than the voucher's Name.
                            OnNodeDoubleClick(new IdNamePair(m_arrImageRect[by].ID, m_arrImageRect[by].Name));
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// draw background grid
        /// </summary>
        private Point DrawMainGrid(DrawingContext g)
        {
            Point pt = new Point(0, 0);
            Point pt2 = new Point(ActualWidth, ActualHeight);
            g.DrawRectangle(m_brBackground, m_pnBorder, new Rect(pt, pt2));
            // Returns the control's centre, which OnRender uses as the default position of the
            // current node.
            return new Point(ActualWidth / 2, ActualHeight / 2);
        }

        /// <summary>
        /// Joins a side node to the current node between their facing icon edges. For a previous
        /// node at X 55 and the current node at 200, the line runs from 64 to 191, drawn 1 unit
        /// below the centres; the next side swaps the offsets.
        /// </summary>
        private void DrawMainLine(Point ptCurrent, Point ptCenter, VoucherNodeType oType, DrawingContext g)
        {
            Pen p = new Pen(m_brLine, THICKNESS);

            if (oType == VoucherNodeType.Previous)
                g.DrawLine(p, new Point(ptCurrent.X + RADIUS / 2 - 1, ptCurrent.Y + 1), new Point(ptCenter.X - RADIUS / 2 + 1, ptCenter.Y + 1));   //draw a line
            else
                g.DrawLine(p, new Point(ptCurrent.X - RADIUS / 2 + 1, ptCurrent.Y + 1), new Point(ptCenter.X + RADIUS / 2 - 1, ptCenter.Y + 1));   //draw a line
        }

        /// <summary>
        /// ptCurrent is a struct copy holding the side column's start. Moving its Y inside the loop
        /// is cumulative and leaves the caller's point unchanged.
        /// </summary>
        private void DrawOtherNodes(IdNamePair[] arrVouchers, Point ptCenter, Point ptCurrent, VoucherNodeType oType, DrawingContext g)
        {
            bool bEven = false;
            byte by = 0;
            int iNo = 0;
            double gap = 0;

            if (arrVouchers != null && arrVouchers.Length > 0)
            {
                iNo = (arrVouchers.Length > MAX_VOUCHER ? MAX_VOUCHER : arrVouchers.Length);
                bEven = (iNo % 2 == 0);
                // gap is the centre Y divided by 3 when more than three nodes are shown, and by 2
                // otherwise. Each step jumps alternately down and up by a growing multiple of gap,
                // which spreads the nodes symmetrically. With Y 100 and five nodes (gap 33.3) the
                // Ys are 100, 133.3, 66.7, 166.7, 33.3; with four they are 66.7, 133.3, 33.3,
                // 166.7; with two (gap 50) they are 50 and 150.
                gap = ptCenter.Y / (iNo > 3 ? 3 : 2);

                for (by = 0; by < iNo; by++)
                {
                    // calculate the center point of current node
                    if (iNo % 2 == 0 && by == 0)
                        ptCurrent.Y = ptCurrent.Y - gap;
                    else if (by > 0)
                    {
                        if (by % 2 == 0)    //if even set upper position
                            ptCurrent.Y = ptCurrent.Y - ((by + (bEven ? 1 : 0)) * gap);
                        else
                            ptCurrent.Y = ptCurrent.Y + ((by + (bEven ? 1 : 0)) * gap);
                    }

                    // When the side has more than MAX_VOUCHER entries, the last visible slot gets
                    // null, which DrawVoucherNode draws as the overflow node; entries from index 4
                    // on then appear only in the dialog.
                    DrawVoucherNode((by == MAX_VOUCHER - 1 && arrVouchers.Length > MAX_VOUCHER ? null : arrVouchers[by]), ptCurrent, oType, g);
                    DrawMainLine(ptCurrent, ptCenter, oType, g);
                }
            }
        }

        // draw grid or node of voucher
        private void DrawVoucherNode(IdNamePair oVoucher, Point ptLocation, VoucherNodeType iNodeType, DrawingContext g)
        {
            string sName = null;
            Rect rect;
            // The icon square is centred on ptLocation, and this same rect is stored for hit
            // testing, so only the icon, not the label, responds to clicks.
            Point ptText = new Point(ptLocation.X - RADIUS / 2, ptLocation.Y - RADIUS / 2);

            rect = new Rect(ptText, new System.Windows.Size(RADIUS, RADIUS));
            BitmapImage image = new BitmapImage();
            // BitmapImage loads UriSource only when it is set between BeginInit and EndInit.
            image.BeginInit();

            switch (iNodeType)
            {
                case VoucherNodeType.Previous:
                    image.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/osx_close.png");
                    // Previous labels end at the icon's left edge: for a node at X 55 the origin
                    // is 55 − 50 − 10 = −5, and the right-aligned text is 50 wide. Next labels
                    // start at the icon's right edge, both raised by RADIUS/3; the current node's
                    // label goes below its icon.
                    ptLocation = new Point(ptLocation.X - MARGIN - RADIUS / 2, ptLocation.Y - RADIUS / 3);
                    break;
                case VoucherNodeType.Next:
                    image.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/osx_min.png");
                    ptLocation = new Point(ptLocation.X + RADIUS / 2, ptLocation.Y - RADIUS / 3);
                    break;
                default:
                    image.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/osx_max.png");
                    ptLocation = new Point(ptLocation.X - MARGIN / (m_bShowAbbr ? 6 : 3), ptLocation.Y + RADIUS / 2);
                    break;
            }
            image.EndInit();
            g.DrawImage(image, rect);

            if (oVoucher == null)
            {
                // The overflow node's label is drawn directly, without the right-to-left handling
                // the other labels get.
                m_arrImageRect.Add(new IdNamePair((iNodeType == VoucherNodeType.Next ? -1 : -2), ".....", rect));
                g.DrawText(GetText(@".....", iNodeType), ptLocation);
            }
            else
            {
                // Convert.ToString turns a null Tag into an empty string, so a voucher without a
                // Tag falls back to Name.
                sName = (m_bShowAbbr && !string.IsNullOrEmpty(Convert.ToString(oVoucher.Tag)) ? Convert.ToString(oVoucher.Tag) : oVoucher.Name);
                m_arrImageRect.Add(new IdNamePair(oVoucher.ID, sName, rect));
                TransFormAndDrawText(GetText(sName, iNodeType), ptLocation, g);

                // The base note goes 15 units below the label and RADIUS back toward the icon; for
                // a previous node the X becomes −5 + 20 = 15.
                if (m_objBaseVoucher != null && oVoucher != null && m_objBaseVoucher.ID == oVoucher.ID && !string.IsNullOrEmpty(m_objBaseVoucher.Name))
                {
                    if (iNodeType == VoucherNodeType.Previous)
                        ptLocation = new Point(ptLocation.X + RADIUS, ptLocation.Y + 15);
                    else
                        ptLocation = new Point(ptLocation.X - RADIUS, ptLocation.Y + 15);

                    TransFormAndDrawText(GetMultilineText(m_objBaseVoucher.Name, iNodeType), ptLocation, g);
                }
            }
        }

        /// <summary>
        /// Wraps the base voucher text at MARGIN + 10 (60) wide, with at most five lines and a
        /// height of 100; TextTrimming.None means no ellipsis is added to cut text.
        /// </summary>
        private FormattedText GetMultilineText(string strText, VoucherNodeType iNodeType)
        {
            FormattedText fTxt = null;

            fTxt = new FormattedText(strText,
                        System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                        FlowDirection.LeftToRight,
                        new Typeface(@"Segoe UI"),
                        FONT_SIZE,
                        m_brForeground);

            fTxt.MaxTextWidth = MARGIN + 10;
            fTxt.MaxTextHeight = RADIUS * 5;
            fTxt.MaxLineCount = 5;
            fTxt.Trimming = TextTrimming.None;

            return fTxt;
        }

        private FormattedText GetText(string strText, VoucherNodeType iNodeType)
        {
            FormattedText fTxt = null;

            // FormattedText rejects a null string, so null is turned into an empty one.
            if (strText == null)
                strText = string.Empty;

            fTxt = new FormattedText(strText,
                        System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                        FlowDirection.LeftToRight,
                        new Typeface(@"Segoe UI"),
                        FONT_SIZE,
                        m_brForeground);

            // A width of MARGIN (50) keeps a side label inside the space between its icon and the
            // control edge; previous labels right-align within it so they end at the icon.
            fTxt.MaxTextWidth = MARGIN;
            fTxt.MaxTextHeight = RADIUS*2;
            if (iNodeType == VoucherNodeType.Previous)
                fTxt.TextAlignment = TextAlignment.Right;

            return fTxt;
        }

        /// <summary>
        /// if right to left, transform the text to display properly
        /// </summary>
        private void TransFormAndDrawText(FormattedText fTxt, Point ptText, DrawingContext g)
        {
            MatrixTransform m = null;

            if (FlowDirection == FlowDirection.RightToLeft)
            {
                Double width = fTxt.Width;
                Double height = 0;
                m = new MatrixTransform(-1,0,0,1,width,height);

                if (ptText.X < 0)
                    ptText.X += MARGIN;

                ptText.X *= -1;
            }

            // Pop has to pair with the PushTransform, otherwise the flip would apply to everything
            // drawn later in this render.
            if (m != null)
                g.PushTransform(m);

            g.DrawText(fTxt, ptText);

            if (m != null)
                g.Pop();
        }
        
    }
}
