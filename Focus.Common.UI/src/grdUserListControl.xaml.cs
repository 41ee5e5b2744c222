/*
 * Loads a list of id/name rows from the server and shows them in a checkbox list with a name
 * search and page navigation. Grid_Loaded builds the columns from MandatoryFields, fetches rows
 * for the configured view and binds them. The search handlers swap in a filtered list that holds
 * the same row objects, so ticks made while filtering stay on the full list that GetSelectedData
 * reads. UpdatePage and the PageChanged handler treat the list's scroll offset and viewport height
 * as row counts to size and move between pages.
 */
namespace Focus.Common.UI
{
    using Focus.Common.DataStructs;
    using FControls;
    using Focus.TranSettings.DataStructs;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Windows.Data;
    using System.Windows;
    using Focus.RD.DataStructs;

    public partial class grdUserListControl : Grid
    {
        /// <summary>
        /// Query settings sent to the server on load; the public properties read and write this
        /// object directly, so they must be set before the Loaded event to affect the fetch.
        /// </summary>
        private ListControlData m_objListControlData;
        /// <summary>
        /// Full, unfiltered row list; it is the source for selection and for every search.
        /// </summary>
        List<UserListDetails> m_lstUserData = new List<UserListDetails>();
        ScrollViewer m_scrollViewer;
        /// <summary>
        /// Raw id/name/tag rows as returned by the server for the current view.
        /// </summary>
        LongIdNamePair[] m_arrData;
        /// <summary>
        /// Row offset of the top of the current page, taken from the scroll viewer's vertical
        /// offset.
        /// </summary>
        int m_iCurrentRow;
        /// <summary>
        /// Number of rows visible at once, the viewport height rounded up; used as the page size.
        /// </summary>
        int m_irowsPerPaeg;
        /// <summary>
        /// Keeps the language suffix from being added again if the control is loaded more than
        /// once.
        /// </summary>
        bool m_bLanguageSuffixAdded;

        public grdUserListControl()
        {
            InitializeComponent();
            m_objListControlData = new ListControlData();
        }

        public grdUserListControl(ListControlData objData)
        {
            InitializeComponent();
            m_objListControlData = objData;
        }


        #region Events

        /// <summary>
        /// Runs on each load: the row list is rebuilt from scratch, so earlier selections are not
        /// kept across reloads.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            m_lstUserData = new List<UserListDetails>();
            CreateColumns(m_objListControlData.MandatoryFields);
            if (m_objListControlData != null && !String.IsNullOrEmpty(m_objListControlData.TableView))
            {
                // Production-order views are read from a per-language variant when a language is
                // set, for example "vMrp_ProdOrder_2" for language 2; the suffix is added only
                // once.
                if (!m_bLanguageSuffixAdded && m_objListControlData.TableView.Contains("vMrp_ProdOrder") && CurrentData.get().LanguageId > 0)
                {
                    m_objListControlData.TableView = m_objListControlData.TableView + String.Format("_{0}",CurrentData.get().LanguageId);
                    m_bLanguageSuffixAdded = true;
                }
                // The server returns the rows for the view as id/name pairs; each pair's Tag
                // becomes Field1, which the first mandatory-field column shows.
                m_arrData = (LongIdNamePair[])GeneralCommon.CallServeRequest(
                    new object[] { RDMethods.GetListControlData, m_objListControlData,
                        CurrentData.get().LanguageId});
                if (m_arrData != null)
                {
                    for (int iCount = 0; iCount < m_arrData.Length; iCount++)
                    {
                        m_lstUserData.Add(new UserListDetails()
                        {
                            Id = m_arrData[iCount].ID,
                            Name = m_arrData[iCount].Name,
                            IsSelect = false,
                            Field1 = Convert.ToString(m_arrData[iCount].Tag)
                        });
                    }
                }
                lstData.ItemsSource = m_lstUserData;
            }
            // The scroll viewer exists only after the template is applied, which is why it is
            // looked up here rather than in the constructor.
            m_scrollViewer = GetScrollViewer(lstData) as System.Windows.Controls.ScrollViewer;
            UpdateTotalRows();

            UpdatePage();
        }

        #endregion Events

        #region Methods

        private void CreateColumns(string strMandatoryFields)
        {
            // The id column gets width 0, so it is built but takes no visible space.
            GridView objGridView = new GridView();
            objGridView.Columns.Add(GetColumnAttr("iId", 0));
            objGridView.Columns.Add(GetColumnAttr("Select", 50));
            objGridView.Columns.Add(GetColumnAttr("Name", 120));

            if (!String.IsNullOrEmpty(strMandatoryFields))
            {
                // Each comma-separated name becomes a header bound to Field1, Field2 and so on in
                // order; for "Code,Group", Code binds to Field1 and Group to Field2.
                string[] arrColumns = strMandatoryFields.Split(new char[] { ',' });
                for (int i = 0; i < arrColumns.Length; i++)
                {
                    objGridView.Columns.Add(GetColumnAttr(arrColumns[i], 200, "Field" + (i + 1)));
                }
            }
            lstData.View = objGridView;
        }

        /// <summary>
        /// Uses the header text as the binding path unless a separate field name is given.
        /// </summary>
        private GridViewColumn GetColumnAttr(string strAlias, double dWidth, string strFieldName = null)
        {
            return new GridViewColumn
            {
                Header = strAlias,
                Width = dWidth,
                CellTemplate = getDataTemplate(String.IsNullOrEmpty(strFieldName) ? strAlias : strFieldName)
            };
        }

        /// <summary>
        /// Builds a cell template in code: "Select" yields a checkbox, any other path a bordered
        /// text block bound to that property.
        /// </summary>
        private static DataTemplate getDataTemplate(string strBinding)
        {
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory factory;
            if (strBinding == "Select")
            {
                factory = new FrameworkElementFactory(typeof(CheckBox));
                // CheckBox.IsChecked binds two-way by default, so ticking a box writes IsSelect
                // straight into the row object.
                factory.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSelect"));
            }
            else
            {
                factory = new FrameworkElementFactory(typeof(Border));
                factory.SetValue(Border.BorderBrushProperty, Brushes.DarkGray);

                var stackFactory = new FrameworkElementFactory(typeof(StackPanel));
                var textFactory = new FrameworkElementFactory(typeof(TextBlock));
                textFactory.SetBinding(TextBlock.TextProperty, new Binding(strBinding));
                stackFactory.AppendChild(textFactory);
                factory.AppendChild(stackFactory);
            }

            template.VisualTree = factory;
            return template;
        }

        /// <summary>
        /// Reads from the full list, so rows ticked and then hidden by a search are still returned;
        /// only Id and Name are copied out.
        /// </summary>
        public LongIdNamePair[] GetSelectedData()
        {
            return m_lstUserData.Where(p => p.IsSelect == true).Select(p => new LongIdNamePair { ID = p.Id, Name = p.Name }).ToArray();
        }

        /// <summary>
        /// Rows do not raise change notifications, so the items source is cleared and set again to
        /// redraw the checkboxes; this also restores the full list in place of any search result.
        /// </summary>
        public void SelectAll(bool bSelect)
        {
            m_lstUserData.ForEach(cc => cc.IsSelect = bSelect);
            this.lstData.ItemsSource = null;
            this.lstData.ItemsSource = m_lstUserData;
        }

        #endregion Methods

        #region Properties

        public string TableView
        {
            get { return m_objListControlData.TableView; }
            set { m_objListControlData.TableView = value; }
        }

        public string PrimaryColumn
        {
            get { return m_objListControlData.PrimaryColumn; }
            set { m_objListControlData.PrimaryColumn = value; }
        }

        public string DisplayColumn
        {
            get { return m_objListControlData.DisplayColumn; }
            set { m_objListControlData.DisplayColumn = value; }
        }

        public string Filter
        {
            get { return m_objListControlData.Filter; }
            set { m_objListControlData.Filter = value; }
        }

        public string MandatoryFields
        {
            get { return m_objListControlData.MandatoryFields; }
            set { m_objListControlData.MandatoryFields = value; }
        }

        #endregion Properties

        #region Helper

        /// <summary>
        /// Depth-first search of the visual tree that returns the first ScrollViewer found, which
        /// may be the object passed in, or null if none exists.
        /// </summary>
        public static DependencyObject GetScrollViewer(DependencyObject o)
        {
            // Return the DependencyObject if it is a ScrollViewer
            if (o is ScrollViewer)
            {
                return o;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(o); i++)
            {
                var child = VisualTreeHelper.GetChild(o, i);

                var result = GetScrollViewer(child);
                if (result == null)
                {
                    continue;
                }
                else
                {
                    return result;
                }
            }
            return null;
        }

        #endregion Helper

        /// <summary>
        /// A resize changes how many rows fit, so the page size and page count are recalculated.
        /// </summary>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateTotalRows();
            UpdatePage();
        }

        private void UpdateTotalRows()
        {
            if (m_scrollViewer != null)
            {
                // Forces a layout pass so the offset and viewport values reflect the current size
                // and items.
                m_scrollViewer.UpdateLayout();
                m_iCurrentRow = (int)m_scrollViewer.VerticalOffset;
                m_irowsPerPaeg = (int)Math.Ceiling(m_scrollViewer.ViewportHeight);
            }
        }

        /// <summary>
        /// Filters by a case-sensitive substring match on Name; an empty box restores the full
        /// list.
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtSearch.Text.Length > 0)
            {
                // The filtered list holds the same row objects as the full list, so checkbox
                // changes made here are kept.
                var recordsInMyCollectionWithPropertyValueAppleOrwhateverYouWant =
                from p in m_lstUserData
                where p.Name.Contains(txtSearch.Text)
                     select p;
                List<UserListDetails> lst = recordsInMyCollectionWithPropertyValueAppleOrwhateverYouWant.ToList<UserListDetails>();
                lstData.ItemsSource = lst;
            }
            else
            {
                lstData.ItemsSource = m_lstUserData;
            }

            // The page count follows the number of rows now shown.
            UpdatePage();
        }

        /// <summary>
        /// Applies the same name filter as typing, for the search action of the text box.
        /// </summary>
        private void txtSearch_Search(object sender, RoutedEventArgs e)
        {
            if (txtSearch.Text.Length > 0)
            {
                var recordsInMyCollectionWithPropertyValueAppleOrwhateverYouWant =
                from p in m_lstUserData
                where p.Name.Contains(txtSearch.Text)
                     select p;
                List<UserListDetails> lst = recordsInMyCollectionWithPropertyValueAppleOrwhateverYouWant.ToList<UserListDetails>();
                lstData.ItemsSource = lst;
            }
            else
            {
                lstData.ItemsSource = m_lstUserData;
            }

            UpdatePage();
        }

        /// <summary>
        /// Page numbers are zero-based here; with 10 rows per page and CurrentPage 2, iPageNo is 3
        /// and iScroll is 3 × 10 − 10 = 20.
        /// </summary>
        private void m_objPageNavigation_PageChanged(object sender, FPageNavigation.PageChangedEventArgs e)
        {
            uint iPageNo = e.CurrentPage + 1;
            int iScroll = (int)(iPageNo * m_irowsPerPaeg) - m_irowsPerPaeg;
            if (iPageNo > 0)
            {
                // If fewer rows exist than the target offset, for example 15, the list scrolls to
                // row 14 and the current row becomes 15 − 10 = 5.
                if (lstData.Items.Count > iScroll)
                {

                    m_scrollViewer.ScrollToVerticalOffset(iScroll);
                    m_iCurrentRow = iScroll;
                    
                }
                else
                {
                    m_scrollViewer.ScrollToVerticalOffset(lstData.Items.Count - 1);
                    m_iCurrentRow = lstData.Items.Count - m_irowsPerPaeg;
                }
            }
        }

        /// <summary>
        /// Shows the navigator only when the rows span more than one page; for example, 45 rows at
        /// 10 per page gives ceiling(4.5) = 5 pages.
        /// </summary>
        private void UpdatePage()
        {
            UpdateTotalRows();
            int iTotalPage = (int)Math.Ceiling((double)lstData.Items.Count / m_irowsPerPaeg);
            if (iTotalPage > 1)
            {
                this.m_objPageNavigation.Visibility = System.Windows.Visibility.Visible;
                this.m_objPageNavigation.TotalPage = (uint)iTotalPage;
            }
            else
            {
                this.m_objPageNavigation.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// Bound row for the list; it raises no change notifications, so the list refreshes only when
    /// the items source is set again.
    /// </summary>
    public class UserListDetails
    {
        #region Getter/Setter

        public Int64 Id { get; set; }

        public String Name { get; set; }

        public String Field1 { get; set; }

        public bool IsSelect { get; set; }

        #endregion Getter/Setter
    }
}
