/*
 * Turns a six-row grid into a set of panels that can be paged and reordered by dragging. AddChild
 * records each control in m_EleList, showing the first six and collapsing the rest. Changing Page
 * swaps in the next or previous six hidden, untransformed entries. A left-button press lifts a
 * child with a TranslateTransform and shows the transparent rectangle rcCtrl in its row as a
 * placeholder; mouse moves swap the placeholder with whatever control sits in the row under the
 * pointer, and release settles the placeholder row and animates the control into it. The flags
 * bdragging, bAnimate and bMove gate these handlers, and the field irow is reused as a loop
 * counter by several methods.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;

namespace WelneTor
{
    class InfoMovingGrid : System.Windows.Controls.Grid
    {

        /// <summary>
        /// Only the direction of a change matters: a larger new value pages forward and any other
        /// change pages backward, so the number never selects which entries appear.
        /// </summary>
        public static readonly DependencyProperty PageProperty = DependencyProperty.Register("Page", typeof(byte), typeof(InfoMovingGrid), new UIPropertyMetadata((byte)0, new PropertyChangedCallback(OnPagePropertyChanged)));

        public byte Page
        {
            get { return (byte)GetValue(PageProperty); }
            set { SetValue(PageProperty, value); }
        }

        protected static void OnPagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                InfoMovingGrid grd = (sender as InfoMovingGrid);

                byte curpage = (byte)e.NewValue;

                List<FrameworkElement> lstTemp = null;

                // With nothing added through AddChild there is nothing to page.
                if (grd.m_EleList.Count > 0)
                {
                    if ((byte)e.NewValue > (byte)e.OldValue)
                    {
                        try
                        {
                            // Visible, untransformed children other than the placeholder, in
                            // Children order; the last of them marks where the current page ends
                            // in m_EleList.
                            lstTemp = grd.Children.OfType<FrameworkElement>().Where(p => p.Visibility == System.Windows.Visibility.Visible && HasNoTransform(p) && p != grd.rcCtrl).ToList();
                            if (lstTemp != null && lstTemp.Count > 0)
                            {
                                // If that entry is already the last one in m_EleList there is no
                                // next page, so the grid stays unchanged even though Page has
                                // changed.
                                if (grd.m_EleList.IndexOf(lstTemp[lstTemp.Count - 1]) >= grd.m_EleList.Count - 1)
                                {
                                    return;
                                }
                                grd.irow = grd.m_EleList.IndexOf(lstTemp[lstTemp.Count - 1]) + 1;
                                lstTemp.Clear();
                                // For example, with 14 entries and entries 0 to 5 showing, the
                                // scan starts at 6 and collects 6 to 11; paging again collects
                                // only 12 and 13.
                                while (grd.irow < grd.m_EleList.Count)
                                {
                                    if (HasNoTransform(grd.m_EleList[grd.irow]) && grd.m_EleList[grd.irow].Visibility == System.Windows.Visibility.Collapsed)
                                    {
                                        lstTemp.Add(grd.m_EleList[grd.irow]);
                                    }
                                    // Caps a page at six entries, one per row.
                                    if (lstTemp.Count >= 6) break;
                                    ++grd.irow;
                                }
                                if (lstTemp != null && lstTemp.Count > 0)
                                {
                                    // Hides every untransformed entry before showing the new page,
                                    // so a control that still carries a drag or animation
                                    // transform keeps its current state.
                                    grd.m_EleList.Where(p => HasNoTransform(p)).ToList().ForEach(p => p.Visibility = System.Windows.Visibility.Collapsed);

                                    grd.irow = 0;
                                    // Fills rows from 0 down; a short last page, such as entries
                                    // 12 and 13, leaves rows 2 to 5 empty.
                                    while (grd.irow < lstTemp.Count && grd.irow < 6)
                                    {
                                        Grid.SetRow(lstTemp[grd.irow], grd.irow);
                                        lstTemp[grd.irow].Visibility = System.Windows.Visibility.Visible;
                                        ++grd.irow;
                                    }
                                }
                            }
                        }
                        catch { }
                        return;
                    }
                    else
                    {
                        try
                        {
                            // Ordered by row here, so lstTemp[0] is the entry in the top row.
                            lstTemp = grd.Children.OfType<FrameworkElement>().Where(p => p.Visibility == System.Windows.Visibility.Visible && HasNoTransform(p) && p != grd.rcCtrl)
                                .OrderBy(p => Grid.GetRow(p)).ToList();

                            if (lstTemp != null && lstTemp.Count > 0)
                            {

                                // Nothing lies before the top entry if it is the first in
                                // m_EleList, or if IndexOf returns -1 because it is not in
                                // m_EleList at all.
                                if (grd.m_EleList.IndexOf(lstTemp[0]) <= 0) return;

                                grd.irow = grd.m_EleList.IndexOf(lstTemp[0]) - 1;
                                lstTemp.Clear();

                                // Scans backward; for example, if the top entry is 12, it collects
                                // 11 down to 6.
                                while (grd.irow >= 0)
                                {
                                    if (HasNoTransform(grd.m_EleList[grd.irow]) && grd.m_EleList[grd.irow].Visibility == System.Windows.Visibility.Collapsed)
                                    {
                                        lstTemp.Add(grd.m_EleList[grd.irow]);
                                    }
                                    if (lstTemp.Count >= 6) break;
                                    --grd.irow;
                                }
                                if (lstTemp != null && lstTemp.Count > 0)
                                {
                                    // The backward scan gathered the entries in reverse order, so
                                    // reversing them puts the earlier entries in the
                                    // lower-numbered rows.
                                    lstTemp.Reverse();
                                    grd.m_EleList.Where(p => HasNoTransform(p)).ToList().ForEach(p => p.Visibility = System.Windows.Visibility.Collapsed);
                                    grd.irow = 0;
                                    while (grd.irow < lstTemp.Count)
                                    {
                                        Grid.SetRow(lstTemp[grd.irow], grd.irow);
                                        lstTemp[grd.irow].Visibility = System.Windows.Visibility.Visible;
                                        ++grd.irow;
                                    }
                                }
                            }
                        }
                        catch { }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// True when there is no render transform or it is the Transform.Identity instance;
        /// controls carrying a drag or animation TranslateTransform fail this test and are left out
        /// of paging.
        /// </summary>
        private static bool HasNoTransform(FrameworkElement p)
        {
            return p.RenderTransform == null || p.RenderTransform == Transform.Identity;
        }

        public InfoMovingGrid()
        {
            m_bIsTransformed = false;
            this.m_EleList = new List<FrameworkElement>();
            this.m_NewlyAddedList = new List<FrameworkElement>();
            this.ctrlMove = dragSource = null;
            icol = 0;
            this.irow = 0;
            this.ptMove = this.ctrlPoint = dragPoint = new Point(0, 0);
            this.ctrlSize = new Size(0, 0);
            ZIndex = -1;
            this.iMoveRow = dragRow = -1;
            // The placeholder is the first child added; it stays hidden until a drag starts, then
            // marks the row the dragged control will land in.
            this.rcCtrl = new Rectangle();

            this.rcCtrl.Visibility = System.Windows.Visibility.Hidden;
            this.rcCtrl.Fill = System.Windows.Media.Brushes.Transparent;
            this.Children.Add(this.rcCtrl);
            this.bMove = this.bAnimate = this.bdragging = false;
            this.dragTransform = null;

            // Six equal star rows; the loop leaves irow at 6, which AddChild overwrites.
            for (irow = 0; irow < 6; ++irow)
            {
                m_rd = new RowDefinition();
                m_rd.Height = new GridLength(1, GridUnitType.Star);
                this.RowDefinitions.Add(m_rd);
            }

        }

        /// <summary>
        /// Entry n goes into row n % 6, and only indexes 0 to 5 stay visible; for example, the
        /// eighth control (index 7) is collapsed in row 1 until paging shows it.
        /// </summary>
        public void AddChild(FrameworkElement ctrl)
        {
            this.m_EleList.Add(ctrl);
            this.irow = this.m_EleList.Count - 1;

            if (irow / 6 == 0)
            {
                Grid.SetRow(ctrl, irow % 6);
                this.Children.Add(ctrl);
            }
            else
            {
                ctrl.Visibility = System.Windows.Visibility.Collapsed;
                Grid.SetRow(ctrl, irow % 6);
                this.Children.Add(ctrl);
            }
        }


        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
        }


        public System.Windows.Shapes.Rectangle rcCtrl;
        FrameworkElement dragSource;      // the UIElement that we are dragging
        FrameworkElement ctrlMove;

        bool bdragging;                   //dragging
        bool bAnimate;                    //whether the control is animating
        bool bMove;                       //whether the control is moving
        int icol;
        /// <summary>
        /// Shared scratch counter; several methods overwrite it as a loop variable, so it holds no
        /// value between calls.
        /// </summary>
        int irow;
        int dragRow;                      // the row we are dragging the UIElement from
        /// <summary>
        /// Z-index the dragged control had before the press, restored on release; -1 when no drag
        /// is active.
        /// </summary>
        int ZIndex;
        int iMoveRow;

        Point dragPoint;                // point where mouse down occured
        Point ctrlPoint;                // point where mouse down occured
        Point ptMove;
        Size ctrlSize;                  // control height and Width.
        TranslateTransform dragTransform;    // transform for the UIElement we are dragging
        bool m_bIsTransformed;                // whether UIElement we are dragging is transformed or not.
        /// <summary>
        /// Controls in the order AddChild received them; both paging and the left-edge filler step
        /// through this order.
        /// </summary>
        public List<FrameworkElement> m_EleList;
        List<FrameworkElement> m_NewlyAddedList;                 //List to maintains the Control which we add in Panel on move.
        List<FrameworkElement> m_arrEle;         // all controls present in Grid     
        /// <summary>
        /// Height of the rows above the pressed control, added to its Y offset once it has been
        /// moved to row 0.
        /// </summary>
        double dExtra = 0;
        RowDefinition m_rd = null;

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {

            if (!bdragging && !bAnimate && e.Source != rcCtrl && e.Source != this)     // Ignore if dragging, Animating or the e.Source is furnishing control
            {
                dragSource = (FrameworkElement)e.Source;

                try
                {
                    // Climbs from the clicked element to the grid's direct child. If a parent is
                    // not a FrameworkElement, or the chain ends without reaching this grid,
                    // dragSource becomes null, the next Parent access throws, and the press is
                    // ignored.
                    while (dragSource.Parent != this)
                    {
                        dragSource = dragSource.Parent as FrameworkElement;
                    }
                }
                catch
                {
                    return;
                }

                if (dragSource != null && dragSource.Parent != this)
                {
                    return;
                }

                dragPoint = e.GetPosition(this);        //The mouseleftbuttondown point inside grid...
                dragTransform = (dragSource.RenderTransform as TranslateTransform);

                ctrlPoint = e.GetPosition(dragSource);      //The mouseleftbuttondown point inside control...
                ctrlSize.Height = dragSource.ActualHeight;  //Control Height
                ctrlSize.Width = dragSource.ActualWidth;    //Control Width
                ZIndex = Panel.GetZIndex(dragSource);       //Control Z-Index
                // Raises the control above its siblings while it is dragged.
                Panel.SetZIndex(dragSource, 10);

                // Capturing keeps move and release events coming while the pointer is outside the
                // control.
                Mouse.Capture(dragSource);          //capturing the mouse

                bdragging = true;                       // dragging started.

                dragRow = Grid.GetRow(dragSource);      //Row in which control is drag down
                Grid.SetRow(rcCtrl, dragRow);

                rcCtrl.Visibility = Visibility.Visible;                         // Make rcCtrl Visible.
                rcCtrl.Height = dragSource.Height;                              // Make rcCtrl's Height as draging Controls Height.

                m_arrEle = this.Children.OfType<FrameworkElement>().Where(p => p.RenderTransform == null && p != rcCtrl && p.Visibility == System.Windows.Visibility.Visible).ToList();  //Create List of all Control which is present in Grid.

                // Trims the snapshot just taken before any rows are swapped.
                checkControlinpanel();
                dExtra = 0;
                // Only a control with no TranslateTransform gets an offset, namely the sum of the
                // row heights above it.
                if (dragTransform == null)
                {
                    for (irow = 0; irow < dragRow; ++irow)
                    {
                        dExtra += RowDefinitions[irow].ActualHeight;
                    }
                }

                // For example, with 100-pixel rows and a press on row 2, dExtra is 200: the
                // control moves to row 0 and is translated down 200 so it does not jump, while the
                // placeholder keeps row 2.
                if (dExtra > 0)
                {
                    if (dragTransform == null)
                    {
                        Grid.SetRow(dragSource, 0);
                        TranslateTransform ttf = new TranslateTransform(0.0, dExtra);
                        dragSource.RenderTransform = ttf;
                    }
                }
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (bdragging && !bAnimate)        //If Control is being dragged
            {
                checkControlinpanel();

                // While a row-move animation is flagged, the swap logic below is skipped.
                if (bMove)
                {
                    return;
                }

                // pt becomes the pointer's offset since the press plus any earlier transform; for
                // example, a press at (50,120), now at (30,180), with dExtra 200, gives a
                // translate of (-20,260).
                Point pt = e.GetPosition(this);
                pt.Offset(-dragPoint.X, -dragPoint.Y);                      // Change the origin of the new pt depending on already fixed.
                int index = 0;
                if (dragTransform != null)
                {
                    pt.Offset(dragTransform.X, dragTransform.Y);            // Change the origin of the new pt depending on whether it is transformation.
                }

                TranslateTransform tt = new TranslateTransform(pt.X, pt.Y + dExtra);     //Provide new point.
                dragSource.RenderTransform = tt;



                // left border
                if ((pt.X + dragSource.ActualWidth < 0) && dragTransform == null)
                {
                    // This branch runs when the control's right edge has been dragged past the
                    // grid's left edge. Each element below the placeholder swaps into the
                    // placeholder's row and pushes it down; with rows 3 and 4 filled and m_EleList
                    // in row order, they move to 2 and 3 and the placeholder ends in row 4.
                    foreach (FrameworkElement ctrl in m_arrEle)
                    {
                        if (Grid.GetRow(ctrl) > dragRow && ctrl != rcCtrl && ctrl != dragSource && ctrl.RenderTransform == null && !bMove)
                        {
                            index = Grid.GetRow(ctrl);
                            Grid.SetRow(ctrl, dragRow);
                            Grid.SetRow(rcCtrl, index);
                            dragRow = index;
                        }
                    }

                    // Takes the m_EleList entry after the last one in the snapshot and shows it in
                    // row 5 as a filler. m_bIsTransformed limits this to one filler until the
                    // pointer is back over a row, and the filler is recorded in both lists so it
                    // can be withdrawn.
                    index = (m_arrEle.Count > 0) ? this.m_EleList.IndexOf(m_arrEle[m_arrEle.Count - 1]) + 1 : this.m_EleList.Count;
                    for (; index < this.m_EleList.Count; ++index)
                    {
                        if (this.m_EleList[index].RenderTransform == null && !m_bIsTransformed)
                        {
                            m_bIsTransformed = true;
                            Grid.SetRow(this.m_EleList[index], 5);
                            this.m_EleList[index].Visibility = System.Windows.Visibility.Visible;
                            this.m_NewlyAddedList.Add(this.m_EleList[index]);
                            this.m_arrEle.Add(this.m_EleList[index]);
                            break;
                        }
                    }
                    return;
                }

                // Rebuilds the pointer position in grid coordinates, shifted left by the
                // horizontal grab offset; vertically it uses the pointer itself, nudged up one
                // pixel.
                pt.Offset(dragPoint.X, dragPoint.Y);                        // reset old Point.
                pt.Offset(-ctrlPoint.X, 0);                                 // Change the origin to pt with deviation from left side
                pt.Offset(-1, -1);                                          // reset before chnage in point.

                Rect r = new Rect(pt, new Size(dragSource.ActualWidth, dragSource.ActualHeight));  // create a new rect with the above pt as origin and actaulSize of control.

                // r2 is a full-width band moved down one row at a time; r3 is a one-pixel square
                // at the bottom-right corner of the control's rectangle.
                Rect r2 = new Rect(0, 0, this.ActualWidth, 0);              // create a new rect with with origin 0 and for height .. ActualWidth of Grid.
                r.X = r.X - ((dragTransform != null) ? dragTransform.X : 0);
                r.Y = r.Y - ((dragTransform != null) ? dragTransform.Y : 0);

                Rect r3 = new Rect(r.Right - 1, r.Bottom - 1, 1, 1);

                // The first band that r or r3 touches is the target row; for example, with
                // 100-pixel rows and the pointer at y 250, r starts at 249, so rows 0 and 1 miss
                // and row 2 is chosen.
                for (index = 0; index < RowDefinitions.Count; ++index)
                {
                    r2.Height = RowDefinitions[index].ActualHeight;
                    if (r2.IntersectsWith(r) || r2.IntersectsWith(r3))
                    {
                        // Still over the placeholder's own row, so nothing moves.
                        if (index == dragRow) return;

                        m_bIsTransformed = false;

                        // Back over a row, the most recent filler from the left-edge branch is
                        // collapsed and dropped from both lists.
                        if (this.m_NewlyAddedList != null && this.m_NewlyAddedList.Count > 0)
                        {
                            this.m_NewlyAddedList[this.m_NewlyAddedList.Count - 1].Visibility = System.Windows.Visibility.Collapsed;
                            this.m_arrEle.Remove(this.m_NewlyAddedList[this.m_NewlyAddedList.Count - 1]);
                            this.m_NewlyAddedList.RemoveAt(this.m_NewlyAddedList.Count - 1);
                        }

                        foreach (FrameworkElement ctrl in m_arrEle)
                        {
                            if (Grid.GetRow(ctrl) == index)
                            {
                                if (ctrl != rcCtrl && ctrl != dragSource && ctrl.RenderTransform == null)
                                {
                                    // The placeholder takes the height of the target row.
                                    rcCtrl.Height = RowDefinitions[index].ActualHeight;

                                    bool move = false;
                                    // When the target row is more than one above the current one,
                                    // every item from the target row down to the placeholder's old
                                    // row moves down one row and the placeholder takes the target.
                                    // For an adjacent row, that item just swaps places with the
                                    // placeholder.
                                    if (dragRow - index > 1)
                                    {
                                        int iOldRow = dragRow;
                                        foreach (FrameworkElement c in m_arrEle)
                                        {
                                            if (Grid.GetRow(c) >= index && Grid.GetRow(c) < iOldRow)
                                            {
                                                if (c != rcCtrl && c != dragSource && c.RenderTransform == null)
                                                {
                                                    Grid.SetRow(c, Grid.GetRow(c) + 1);
                                                    Grid.SetRow(rcCtrl, index);
                                                    dragRow = index;
                                                    move = true;
                                                }
                                            }
                                        }
                                        // Returns after shifting rows, so the remaining bands are
                                        // not checked.
                                        return;
                                    }
                                    else
                                    {
                                        Grid.SetRow(ctrl, dragRow);
                                        Grid.SetRow(rcCtrl, index);
                                        dragRow = index;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    // Reached only when this row was not hit or held no movable control; the band
                    // moves down to the next row.
                    r2.Y += RowDefinitions[index].ActualHeight;
                }
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)          // up animation called is dy_Completed.
        {
            if (bdragging && e.LeftButton == MouseButtonState.Released)       // dragging stop on MouseLeftDown ..Up animation start..
            {
                Point pt = e.GetPosition(this);

                // Dropping the filler list means any filler still showing stays visible in row 5.
                this.m_NewlyAddedList.Clear();      // Up  Animation stop so clear whole List..
                m_bIsTransformed = false;           // Reset

                bMove = bdragging = false;                  // resetting...     
                bAnimate = true;                            // animation Initiated....  

                dragSource.ReleaseMouseCapture();

                // Same left-edge test as in the move handler: if the control was released entirely
                // left of the grid, the drag is cancelled without settling or animation. The
                // placeholder is hidden and the z-index restored.
                if ((pt.X - dragPoint.X + dragSource.ActualWidth + ((dragTransform != null) ? dragTransform.X : 0)) < 0)             //if control is inside panel reset everything and return.
                {
                    Mouse.Capture(null);
                    this.bAnimate = bdragging = false;

                    rcCtrl.Visibility = System.Windows.Visibility.Hidden;           //Make rcCtrl Hidden.

                    Panel.SetZIndex(dragSource, ZIndex);    //Reset ZIndex of captured control.
                    ZIndex = -1;
                    dragTransform = null;
                    return;
                }

                // Otherwise the placeholder's row is settled first, then the control animates from
                // its released offset into that row.
                Mouse.Capture(null);
                //Set Grid.Row of Transparent Control...
                setTransparentControlRow();

                //  Horizontal Animation Initiated..

                UpAnimation(new Point(pt.X - dragPoint.X + ((dragTransform != null) ? dragTransform.X : 0), pt.Y - dragPoint.Y + ((dragTransform != null) ? dragTransform.Y : 0)));
            }
        }

        /// <summary>
        /// When the snapshot holds more than six controls, it looks at those in rows above 4 and
        /// keeps the first. The rest are removed only when there are two or more of them; for
        /// example, three controls in row 5 leave one, while two leave both. Always returns true.
        /// </summary>
        bool checkControlinpanel()
        {
            if (m_arrEle.Count > 6)
            {
                icol = 0;
                List<FrameworkElement> lstEle = new List<FrameworkElement>();

                // icol is reused here to hold the highest row number in the snapshot.
                for (irow = 0; irow < m_arrEle.Count; ++irow)
                {
                    if (icol <= Grid.GetRow(m_arrEle[irow]))
                    {
                        icol = Grid.GetRow(m_arrEle[irow]);
                    }
                }

                if (icol > 0)
                {
                    lstEle = m_arrEle.Where(p => Grid.GetRow(p) > 4).Skip(1).ToList();
                    Trace.WriteLine(lstEle.Count);
                    icol = 0;
                    if (lstEle.Count > 1)
                    {
                        irow = 0;
                        while (irow < lstEle.Count)
                        {
                            // Removes the first remaining item from both lists each pass until
                            // lstEle is empty.
                            m_arrEle.Remove(lstEle[irow]);
                            lstEle.RemoveAt(irow);
                        }
                    }

                    lstEle.Clear();
                }
            }
            return true;
        }
        // TW - Tranparent Window Control{used to show where ctrl will be placed after Mouse Up..}   
        bool CheckDuplicateRow()
        {
            for (irow = 0; irow < RowDefinitions.Count; ++irow)
            {
                if (m_arrEle.Where(p => p != rcCtrl && Grid.GetRow(p) == irow && p.Visibility == System.Windows.Visibility.Visible).Count() > 1)
                {
                    Grid.SetRow(m_arrEle.Where(p => p != rcCtrl && Grid.GetRow(p) == irow).Last(), m_arrEle.Where(p => p != rcCtrl).Count() - 1);
                    return true;
                }
            }
            return false;
        }

        void setTransparentControlRow()          //Attempt to move Up Animation control to an appropriate row.
        {
            int iMaxRowWithOutTransform = 0;

            // Moves the placeholder down a row whenever a control with a null RenderTransform
            // shares its row, and resets j so the scan runs again against the new row.
            for (int j = 0; j < m_arrEle.Count; ++j)
            {
                FrameworkElement fe = m_arrEle[j];
                if (fe != rcCtrl && fe.RenderTransform == null && Grid.GetRow(rcCtrl) == (Grid.GetRow(fe)))
                {
                    Grid.SetRow(rcCtrl, Grid.GetRow(fe) + 1);
                    j = 0;
                }
            }


            // Counts the untransformed controls; with rows packed from 0, this count is the first
            // free row.
            foreach (FrameworkElement ctrl in m_arrEle)
            {
                if (ctrl != rcCtrl)
                {
                    if (ctrl.RenderTransform == null) ++iMaxRowWithOutTransform;
                }
            }


            // If the placeholder has gone past that row, the control in that row trades places
            // with it; for example, with four untransformed controls and the placeholder in row 5,
            // the control in row 4 moves to row 5 and the placeholder to row 4.
            if (Grid.GetRow(rcCtrl) > iMaxRowWithOutTransform)
            {

                FrameworkElement fev = null;
                foreach (FrameworkElement p in m_arrEle)
                {
                    if (Grid.GetRow(p) == iMaxRowWithOutTransform)
                    {
                        fev = p;
                        break;
                    }
                }

                if (fev != null)
                {
                    // A transformed control being moved to a lower row has its Y offset reduced by
                    // the heights of the rows it crosses, so it stays where it is drawn.
                    if (fev.RenderTransform != null)
                    {
                        int iTransformedRow = Grid.GetRow(rcCtrl);
                        int iRowToChangeTransform = Grid.GetRow(fev);


                        int irow = 0;
                        TranslateTransform ttt = fev.RenderTransform as TranslateTransform;

                        for (irow = Grid.GetRow(fev); irow < Grid.GetRow(rcCtrl); ++irow)
                        {
                            ttt.Y = ttt.Y - RowDefinitions[irow].ActualHeight;
                        }
                        fev.RenderTransform = ttt;
                    }

                    Grid.SetRow(fev, Grid.GetRow(rcCtrl));

                }
                Grid.SetRow(rcCtrl, iMaxRowWithOutTransform);
            }

            // Repeats the first pass, so the placeholder never shares a row with an untransformed
            // control after the swap.
            for (int j = 0; j < m_arrEle.Count; ++j)
            {
                FrameworkElement fe = m_arrEle[j];
                if (fe != rcCtrl && fe.RenderTransform == null && Grid.GetRow(rcCtrl) == (Grid.GetRow(fe)))
                {
                    Grid.SetRow(rcCtrl, Grid.GetRow(fe) + 1);
                    j = 0;
                }
            }

        }

        // Move Animation for moving up control
        void MoveAnimation(FrameworkElement ctrl, int iRowFrom, int iRowTo)
        {
            DoubleAnimation dy = null;

            if (iRowFrom > iRowTo)
            {
                dy = new DoubleAnimation(0, -RowDefinitions[iRowTo].ActualHeight, new Duration(TimeSpan.FromSeconds(.1)));
            }
            else
            {
                dy = new DoubleAnimation(0, (RowDefinitions[iRowFrom].ActualHeight), new Duration(TimeSpan.FromSeconds(.1)));
            }


            dy.SpeedRatio = 1;
            bMove = true;
            dy.Completed += (s, e) =>
            {
                if (bMove)
                {
                    Grid.SetRow(ctrl, iRowTo);
                    Grid.SetRow(rcCtrl, iRowFrom);
                    ctrl.RenderTransform = null;
                    dragRow = iRowFrom;
                    bMove = false;
                }
            };

            TranslateTransform tt = new TranslateTransform();
            ctrl.RenderTransformOrigin = new Point(0.5, 0.5);
            ctrl.RenderTransform = tt;
            tt.BeginAnimation(TranslateTransform.YProperty, dy);
        }

        // ported function of MoveAnimation with slight changes ...
        void MoveAnimation()
        {
            bMove = true;
            DoubleAnimation dy = new DoubleAnimation(0, -RowDefinitions[dragRow].ActualHeight, new Duration(TimeSpan.FromSeconds(1)));

            dy.Completed += new EventHandler(dy_Completed);
            TranslateTransform tt = new TranslateTransform();
            ctrlMove.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            ctrlMove.RenderTransform = tt;
            tt.BeginAnimation(TranslateTransform.YProperty, dy);
        }

        void dy_Completed(object sender, EventArgs e)
        {
            ctrlMove.RenderTransform = null;
            Grid.SetRow(ctrlMove, dragRow);
            Grid.SetRow(rcCtrl, iMoveRow);
            ctrlMove = null;
            dragRow = iMoveRow;
            iMoveRow = -1;
            bMove = false;
        }

        // after mouse up required when mouse up not on the control..
        void UpAnimation(Point pt)
        {
            // pt is the control's offset at release. The control is placed in the placeholder's
            // row and a fresh TranslateTransform animates X and Y from pt to zero over half a
            // second.
            dragSource.RenderTransform = null;
            Grid.SetRow(dragSource, Grid.GetRow(rcCtrl)); 
            DoubleAnimation dx = new DoubleAnimation(pt.X, 0.0, new Duration(TimeSpan.FromSeconds(.5)));
            DoubleAnimation dy = new DoubleAnimation(pt.Y, 0.0, new Duration(TimeSpan.FromSeconds(.5)));
            // Both animations have the same duration, so only the Y animation's completion is
            // hooked to finish the drag.
            dy.Completed += new EventHandler(dax_Completed);


            TranslateTransform tt = new TranslateTransform();
            dragSource.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            dragSource.RenderTransform = tt;
            tt.BeginAnimation(TranslateTransform.XProperty, dx);
            tt.BeginAnimation(TranslateTransform.YProperty, dy);
        }

        void dax_Completed(object sender, EventArgs e)
        {
            //stop necessary animation
            if (bdragging || bAnimate)
            {
                // Runs only if the drag or its animation is still flagged; it clears both flags
                // and releases capture.
                bAnimate = bdragging = false;
                dragSource.ReleaseMouseCapture();

                dragRow = -1;
                // Sets the row again from the placeholder, then hides the placeholder.
                Grid.SetRow(dragSource, Grid.GetRow(rcCtrl));
                rcCtrl.Visibility = Visibility.Hidden;

                // Removing the animated transform leaves the control at rest in its grid cell, so
                // the paging and snapshot filters treat it as untransformed again.
                dragSource.RenderTransform = null;                                  //Control moved properly with required animation so transform is set to null.

                Panel.SetZIndex(dragSource, ZIndex);                                //Reset ZIndex of captured control
                ZIndex = -1;
                dragTransform = null;
                Mouse.Capture(null);
            }
        }
    }
}
