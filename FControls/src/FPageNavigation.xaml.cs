/*
 * Implements a WPF pager control that shows a row of numbered page buttons, First, Previous, Next
 * and Last buttons, and a text box for typing a page. Every way of navigating first updates the
 * private zero-based m_iCurrentPage or m_iTotalPage and then calls SetTotalPage: a button click, a
 * public method, typing a page, or a change to the TotalPage or CurrentPage dependency property.
 * SetTotalPage rebuilds the buttons to fit the available width, refreshes the text boxes and sets
 * which arrow buttons are enabled. It then raises PageChanged, except when the rebuild came from a
 * TotalPage change.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FPageNavigation.xaml
    /// </summary>
    public partial class FPageNavigation : UserControl
    {
        /// <summary>
        /// Payload of PageChanged: the zero-based page now selected, whether the last arrow move
        /// went backward, and which control caused the change.
        /// </summary>
        public class PageChangedEventArgs : EventArgs
        {
            private UInt32 iCurPage;
            private Boolean bPrev;
            private PageButton objPageButton;

            public PageChangedEventArgs()
            {
            }

            public PageChangedEventArgs(UInt32 iCurrentPage, Boolean bPrevious, PageButton oPageButton)
            {
                iCurPage = iCurrentPage;
                bPrev = bPrevious;
                objPageButton = oPageButton;
            }

            public UInt32 CurrentPage
            {
                get
                {
                    return iCurPage;
                }
                set
                {
                    iCurPage = value;
                }
            }

            public Boolean IsPreviousPage
            {
                get
                {
                    return bPrev;
                }
                set
                {
                    bPrev = value;
                }
            }

            public PageButton PageButton
            {
                get
                {
                    return objPageButton;
                }
                set
                {
                    objPageButton = value;
                }
            }
        }

        /// <summary>
        /// These fields record the last navigation step; SetTotalPage copies the control and
        /// direction into the event args, and DisableButton reads the direction.
        /// </summary>
        private PageButton m_objPageButton;
        /// <summary>
        /// When true, Next stays enabled and can move past the last known page.
        /// </summary>
        private Boolean m_bContinousePage = false;
        private UInt32 m_iCurrentPage = 0;
        private Boolean m_bPreviousButton = false;
        /// <summary>
        /// Set by a TotalPage change so that the next SetTotalPage skips raising PageChanged;
        /// SetTotalPage clears it after every run.
        /// </summary>
        private Boolean m_bUpdatePageChanged = false;

        /// <summary>
        /// IsContinousePage, BContinousePage and BContinousePage1 all read or write the same
        /// m_bContinousePage field.
        /// </summary>
        public Boolean IsContinousePage { set { m_bContinousePage = value; } }
        public UInt32 TotalPage
        {
            get
            {
                return Convert.ToUInt32(GetValue(TotalPageProperty));
            }
            set
            {
                SetValue(TotalPageProperty, value);
            }
        }

        public static readonly DependencyProperty TotalPageProperty = DependencyProperty.Register("TotalPage", typeof(UInt32), typeof(FPageNavigation),
            new FrameworkPropertyMetadata(Convert.ToUInt32(0), OnTotalPageChanged));

        /// <summary>
        /// Copies the new total into m_iTotalPage and rebuilds, with the flag set here suppressing
        /// PageChanged for this one rebuild.
        /// </summary>
        protected static void OnTotalPageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FPageNavigation objPage = (FPageNavigation)sender;
            objPage.m_iTotalPage = Convert.ToUInt32(e.NewValue);
            objPage.m_bUpdatePageChanged = true;
            objPage.SetTotalPage();
        }

        /// <summary>
        /// Binds two-way by default, so a bound source is updated when this value changes.
        /// </summary>
        public static DependencyProperty CurrentPageProperty = DependencyProperty.Register("CurrentPage", typeof(UInt32), typeof(FPageNavigation),
            new FrameworkPropertyMetadata(Convert.ToUInt32(0),FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentPageChanged));

        public UInt32 CurrentPage
        {
            get
            {
                return Convert.ToUInt32(GetValue(CurrentPageProperty));
            }
            set
            {
                SetValue(CurrentPageProperty, value);
            }
        }
        public Boolean BContinousePage
        {
            get
            {
                return m_bContinousePage;
            }
            set
            {
                m_bContinousePage = value;
            }
        }

        public Boolean BContinousePage1
        {
            get
            {
                return m_bContinousePage;
            }
            set
            {
                m_bContinousePage = value;
            }
        }

        /// <summary>
        /// Unlike a TotalPage change, this leaves m_bUpdatePageChanged alone, so the rebuild raises
        /// PageChanged.
        /// </summary>
        protected static void OnCurrentPageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FPageNavigation objPage = (FPageNavigation)sender;
            objPage.m_iCurrentPage = Convert.ToUInt32(e.NewValue);
            objPage.SetTotalPage();
        }

        public FPageNavigation()
        {
            InitializeComponent();
        }

        public delegate void PageChangedEventHandler(object sender, PageChangedEventArgs e);
        public event PageChangedEventHandler PageChanged;

        /// <summary>
        /// Raises PageChanged only when at least one handler is attached.
        /// </summary>
        public void OnPageChanged(PageChangedEventArgs e)
        {
            if (PageChanged != null)
            {
                PageChanged(this, e);
            }
        }

        /// <summary>
        /// m_iNoOfDisplay is the number of page buttons that fit the width, learned during an
        /// earlier rebuild; it starts at 1 and decides where the button row begins.
        /// </summary>
        private UInt32 m_iTotalPage = 1;
        private UInt32 m_iNoOfDisplay = 1;
        /// <summary>
        /// Rebuilds every page button from scratch on each call, so old buttons and their click
        /// handlers are discarded with the cleared children.
        /// </summary>
        private void SetTotalPage()
        {
            UInt32 j = 0 , i = 0;
            int k = 0;
            UInt32 iDispNo = m_iCurrentPage + 1;
            int iColNo = Grid.GetColumn(grdPage);
            double dValue = 0;
            ColumnDefinition objDefinition = null;
            AccessText objText = null;
            Button btn = null;

            grdPage.ColumnDefinitions.Clear();
            grdPage.Children.Clear();

            // The row normally starts at page 1, but once the selected index passes the count that
            // fits, it shifts so the selected page is the last fitting button: with 5 fitting,
            // index 7 and 20 pages, j = 7 - 5 + 1 = 3, so the row starts at page 4 and page 8 is
            // its fifth button.
            if (m_iCurrentPage + 1 > m_iNoOfDisplay && m_iCurrentPage > 1 && m_iCurrentPage < m_iTotalPage)
            {
                j = m_iCurrentPage - m_iNoOfDisplay + 1;
            }

            for (i = j; i < m_iTotalPage; i++)
            {
                // Width is checked before each button is added: once the buttons so far are wider
                // than the grdMain column holding grdPage, the loop stops and the fitting count is
                // stored as one less than the buttons added. A zero ActualWidth, as before layout,
                // skips the check, so every page gets a button.
                if (grdMain.ColumnDefinitions[iColNo].ActualWidth > 0 && dValue > grdMain.ColumnDefinitions[iColNo].ActualWidth)
                {
                    m_iNoOfDisplay = (UInt32)(k - 1);
                    break;
                }
                objDefinition = new ColumnDefinition();
                // Each page button takes a fixed column 25 units wide.
                objDefinition.Width = new GridLength(25);
                grdPage.ColumnDefinitions.Add(objDefinition);

                btn = new Button();
                btn.BorderBrush = System.Windows.Media.Brushes.Transparent;
                btn.Background = System.Windows.Media.Brushes.Transparent;
                btn.BorderThickness = new Thickness(0);
                btn.Click += new RoutedEventHandler(ButtonPage_Click);
                
                objText = new AccessText();
                objText.Text = (i + 1).ToString();
               
                if (i == m_iCurrentPage)
                {
                    objText.Foreground = System.Windows.Media.Brushes.Red;
                    objText.FontWeight = FontWeights.Bold;
                    // The selected button's column grows by 5 for each extra digit of the
                    // zero-based index; for example, index 12 gives 25 + 1 * 5 = 30. Bold red text
                    // 3 points larger marks it.
                    objDefinition.Width = new GridLength(25 +((m_iCurrentPage.ToString().Length-1) *5));
                    objText.FontSize = objText.FontSize + 3;
                }
                btn.Content = objText;
                grdPage.Children.Add(btn);
                Grid.SetColumn(btn, k);
                // Running width, compared with the available column on the next pass.
                dValue = dValue + objDefinition.Width.Value;
                iDispNo += 1;
                k += 1;
            }

          

            // The text boxes show one-based numbers, so index 0 displays as 1.
            txtTotalPage.Text = String.Format(" of {0}", m_iTotalPage) ;
            txtCurrentPage.Text = (String.Format("{0}", m_iCurrentPage + 1));

            // A fitting count still at 1 or below, such as the starting value when nothing
            // overflowed, is widened to the total page count.
            if (m_iNoOfDisplay <= 1)
            {
                m_iNoOfDisplay = m_iTotalPage;
            }

            DisableButton();

            // The event carries the control and direction recorded by whichever handler called
            // this; the suppression flag covers only a single rebuild.
            if (!m_bUpdatePageChanged)
            {
                OnPageChanged(new PageChangedEventArgs(m_iCurrentPage, m_bPreviousButton, m_objPageButton));
            }
            m_bUpdatePageChanged = false;
          
        }

        /// <summary>
        /// These public methods run the same handlers as the on-screen buttons, passing a null
        /// sender and args, which the handlers never read.
        /// </summary>
        public void FirstPage_Click()
        {
                btnFirstPage_Click(null, null);
        }

        public void PrevPage_Click()
        {
               btnPrevPage_Click(null, null);
        }

        public void NextPage_Click()
        {
                btnNextPage_Click(null, null);
        }

        public void LastPage_Click()
        {
                btnLastPage_Click(null, null);
        }

        /// <summary>
        /// iPageNo is one-based and is clamped by GetCurrentPage.
        /// </summary>
        public void GoToPage(int iPageNo)
        {
            GetCurrentPage(iPageNo);
        }

        /// <summary>
        /// Returns the control to having no pages. Assigning CurrentPage and TotalPage runs their
        /// change callbacks only when the value actually differs, and those callbacks rebuild
        /// through SetTotalPage.
        /// </summary>
        public void Reset()
        {
            grdPage.ColumnDefinitions.Clear();
            grdPage.Children.Clear();
            m_iNoOfDisplay = 1;
            CurrentPage = m_iCurrentPage = 0;
            m_bPreviousButton = true;
            m_bUpdatePageChanged = false;
            txtCurrentPage.Text = txtCurrentPage.Text = string.Empty;
            txtTotalPage.Text = string.Empty;
            TotalPage = m_iTotalPage = 0;
        }


        /// <summary>
        /// A page button holds its number only as its AccessText content, so the one-based label is
        /// parsed back and reduced by one.
        /// </summary>
        private void ButtonPage_Click(object sender, RoutedEventArgs e)
        {
            m_objPageButton = PageButton.GoTo;
            AccessText objText = null;
            objText = (sender as Button).Content as AccessText ;
            m_iCurrentPage  = Convert.ToUInt32(objText.Text) - 1;
            SetTotalPage();
        }

        private void btnFirstPage_Click(object sender, RoutedEventArgs e)
        {
            m_objPageButton = PageButton.First;
            m_iCurrentPage = 0;
            m_bPreviousButton = true;
            SetTotalPage();
        }

        /// <summary>
        /// Stays at index 0 rather than going below zero, but still rebuilds and raises
        /// PageChanged.
        /// </summary>
        private void btnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            m_objPageButton = PageButton.Previous;
            m_bPreviousButton = true;
            if (m_iCurrentPage > 0)
            {
                m_iCurrentPage--;
            }
            SetTotalPage();
        }

        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            m_objPageButton = PageButton.Next;
            m_bPreviousButton = false;
            // In continuous mode Next always advances, and m_iTotalPage is raised to the new index
            // whenever the index passes it, so paging can continue beyond the known total.
            if ((m_iCurrentPage + 1) < m_iTotalPage || m_bContinousePage)
            {
                m_iCurrentPage++;
                if (m_iCurrentPage > m_iTotalPage)
                {
                    m_iTotalPage = m_iCurrentPage;
                }
            }
            SetTotalPage();
        }

        private void btnLastPage_Click(object sender, RoutedEventArgs e)
        {
            m_objPageButton = PageButton.Last;
            m_bPreviousButton = false;
            // A total of 0 selects index 0 instead of subtracting from zero.
            m_iCurrentPage  = m_iTotalPage > 0 ? m_iTotalPage- 1 : 0;
            SetTotalPage();
        }
       
        /// <summary>
        /// Re-enables all four arrow buttons, then disables only the pair in the direction of the
        /// last arrow move. First and Previous are disabled at index 0 after a backward move; Next
        /// and Last at the final page after a forward move, unless continuous mode is on.
        /// Page-button and typed moves leave the direction unchanged.
        /// </summary>
        private void DisableButton()
        {
            btnNext.IsEnabled = btnLast.IsEnabled = true;
            btnPrev.IsEnabled = btnFirst.IsEnabled = true;
    
            if (m_bPreviousButton)
            {
                if (m_iCurrentPage <= 0)
                {
      				btnPrev.IsEnabled = btnFirst.IsEnabled = false;
                }
            }
            else
            {
                if (m_iCurrentPage >= (m_iTotalPage - 1) && !m_bContinousePage)
                {
                    btnNext.IsEnabled = btnLast.IsEnabled = false;
                }
            }
        }

        private void txtCurrentPage_LostFocus(object sender, RoutedEventArgs e)
        {
            m_objPageButton = PageButton.GoTo;
            int iPageNo;
            // Text that does not parse falls back to the current page, so the rebuild puts the
            // current number back in the box.
            if (!Int32.TryParse(txtCurrentPage.Text, out iPageNo))
            {
                iPageNo = (int)m_iCurrentPage + 1;
            }
            GetCurrentPage(iPageNo);
        }

        /// <summary>
        /// Converts a one-based page number to an index clamped to 0 through m_iTotalPage - 1; with
        /// 20 pages, 0 gives index 0 and 50 gives 19, and with no pages any input gives 0.
        /// </summary>
        private void GetCurrentPage(int iPageNo)
        {
            int iTmp = iPageNo - 1;
            if (iTmp <= 0)
            {
                iTmp = 0;
            }
            if (iTmp >= m_iTotalPage)
            {
                iTmp = Math.Max((int)m_iTotalPage - 1, 0);
            }
            m_iCurrentPage = (UInt32)iTmp;
            SetTotalPage();
        }
    }
}
