/*
 * Shows a calendar bar of CCalRect elements on the canBar canvas and exposes month navigation as
 * events. The rectangles are tracked in myRects, so each CalenderList call can Clear the previous
 * set before adding new ones. The buttons raise NextMonthClick and PreviousMonthClick, and the
 * remaining properties pass values through to canBar and the header labels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// Interaction logic for BarCalControl.xaml
    /// </summary>
    public partial class BarCalControl : UserControl
    {
        public event NextMonthClickEventHandler NextMonthClick;
        public event PrevioustMonthClickEventHandler PreviousMonthClick;
        private List<object> myRects = new List<object>();
        private string strMsg;

        public BarCalControl()
        {
            InitializeComponent();

            // Picks up any CCalRect already placed on the canvas in XAML, so the first Clear
            // removes them too.
            foreach (UIElement uiChild in canBar.Children)
            {
                // This checks the exact type, so subclasses of CCalRect are not collected.
                if (uiChild.GetType() == typeof(CCalRect))
                {
                    myRects.Add(uiChild);
                }
            }
        }

        protected override void OnRender(DrawingContext g)
        {

        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            this.OnNextMonthClick(e);
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.OnPreviousMonthClick(e);
        }

        protected virtual void OnNextMonthClick(RoutedEventArgs e)
        {
            // The sender passed to handlers is the clicked button, not this control.
            if (this.NextMonthClick != null)
                this.NextMonthClick(btnNext, e);
        }
        protected virtual void OnPreviousMonthClick(RoutedEventArgs e)
        {
            if (this.PreviousMonthClick != null)
                this.PreviousMonthClick(btnBack, e);
        }
        public void Clear()
        {
            foreach (object j in myRects)
            {
                // A failed removal keeps only its message in strMsg and the loop goes on; the list
                // is emptied afterwards in either case.
                try
                {
                    canBar.Children.Remove((UIElement)j);
                }
                catch (Exception e)
                {
                    strMsg = e.Message;
                }
            }
            myRects.Clear();
        }

        public void CalenderList(CCalRect[] rects)
        {
            Clear();
            foreach (CCalRect j in rects)
            {
                myRects.Add(j);
                canBar.Children.Add(j);
            }
            //re render
            canBar.InvalidateVisual();
        }

        public void CalenderList(Object[] rects)
        {
            Clear();
            // Each entry must itself be an object array holding a Rect at [0], a value
            // Convert.ToInt16 accepts at [1], and a non-null value at [2]. For example, { new
            // Rect(0,0,10,20), 1, "tip" } gives a type-1 rect with the tooltip "tip". Any other
            // entry shape throws.
            foreach (Object[] j in rects)
            {
                CCalRect rect = new CCalRect();
                canBar.Children.Add(rect);
                rect.RECT = (Rect)j[0];
                rect.TYPE = Convert.ToInt16(j[1]);
                rect.TTip = j[2].ToString();
                myRects.Add(rect);
            }

            canBar.InvalidateVisual();
        }
        public short DayOffWeek
        {
            // The value is passed straight to canBar, and this control keeps no copy.
            set { canBar.DayOffWeek = value; }
            get { return canBar.DayOffWeek; }
        }
        public short NumberOfDays
        {
            set { canBar.NumberOfDays = value; }
            get { return canBar.NumberOfDays; }
        }
        public string MonthHeader
        {
            // Throws if Content is null.
            get { return contentControl1.Content.ToString(); }
            set { contentControl1.Content = value; }
        }

        public string CalenderName
        {
            get { return lblCalname.Content.ToString(); }
            set { lblCalname.Content = value; }
        }
    }
}
