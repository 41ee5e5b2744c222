/*
 * Popup that collects the distinct values of a report's data for a chosen column, filtered by the
 * typed text, and returns the picked values as search texts along with an operator. The caller
 * sets Columns and then ReportData; setting CurrentColumn before Columns preselects that column.
 * Picking a column looks up its index, limits the operator choices for non-numeric columns and
 * rebuilds the value list. Typing refilters the values. On OK, SearchTexts, FindOption and
 * CurrentColumn hold the result.
 */
namespace Focus.Common.UI
{
    #region Using Directives

    using Focus.Common.DataStructs;
    using Focus.RD.DataStructs;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    #endregion Using Directives

    /// <summary>
    /// Interaction logic for wndSearch.xaml
    /// </summary>
    public partial class wndSearch : FControls.FPopupWindow
    {
        #region Private Variables

        private IdNamePair[] m_arrColumns;

        /// <summary>
        /// Report rows, each an object array whose element 0 may be a row header and whose other
        /// elements line up with the column array by index.
        /// </summary>
        private object[] m_arrReportData;

        /// <summary>
        /// Index into the column array of the searched column; 0 means all columns.
        /// </summary>
        private int m_iCurrentColumn;

        /// <summary>
        /// Indexes of date columns, filled while the column list is built.
        /// </summary>
        private List<int> m_arrDateIndex = new List<int>();

        #endregion Private Variables

        #region Properties

        public int CurrentColumn
        {
            get { return m_iCurrentColumn; }
            set { m_iCurrentColumn = value; }
        }

        public IdNamePair[] Columns
        {
            set
            {
                m_arrColumns = value;
                FillColumn();
            }
        }

        public object[] ReportData
        {
            set
            {
                m_arrReportData = value;
                FillSearchData(string.Empty);
            }
        }

        /// <summary>
        /// Result of OK: the selected values, or the typed text when nothing is selected.
        /// </summary>
        public string[] SearchTexts { get; set; }

        /// <summary>
        /// The selected operator's id cast to Operator, or Operator.None when nothing is selected.
        /// </summary>
        public Operator FindOption
        {
            get
            {
                if (cmbOptions.SelectedItem != null)
                    return (Operator)(cmbOptions.SelectedItem as IdNamePair).ID;
                return Operator.None;
            }
        }

        #endregion Proiperties

        #region Constructor

        public wndSearch()
        {
            InitializeComponent();
            this.txtSearch.Focus();
        }

        #endregion Constructor

        #region Events

        private void txtSearch_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            FillSearchData(txtSearch.Text);
        }

        #endregion Events

        #region Private Method

        /// <summary>
        /// Combo positions match column array indexes, because entry 0 of the array is replaced by
        /// "All Columns" and the loop starts at 1.
        /// </summary>
        private void FillColumn()
        {
            byte iCount = 0;
            List<IdNamePair> arrIdNames = new List<IdNamePair>();
            arrIdNames.Add(new IdNamePair(0, "All Columns", MasterDataType.None));
            if (m_arrColumns != null)
            {
                for (iCount = 1; iCount < m_arrColumns.Length; iCount++)
                {
                    // Strips the "Report Specific." prefix in the caller's array itself, so the
                    // names stay changed after the window closes.
                    m_arrColumns[iCount].Name = m_arrColumns[iCount].Name.Replace("Report Specific.", "");
                    if ((MasterDataType)m_arrColumns[iCount].Tag == MasterDataType.Date)
                        m_arrDateIndex.Add(iCount);

                    arrIdNames.Add(m_arrColumns[iCount]);
                }
            }
            cmbColumn.ItemsSource = arrIdNames.ToArray();
            cmbColumn.SelectedValuePath = "Id";
            cmbColumn.DisplayMemberPath = "Name";
            FillOperator(false);
            if (cmbColumn.Items.Count > 0)
            {
                // Selecting the index raises SelectionChanged, which runs the column lookup and
                // refills the value list.
                cmbColumn.SelectedIndex = m_iCurrentColumn > 0 ? m_iCurrentColumn : 0;
            }
        }

        /// <summary>
        /// Lists every Operator member; for non-numeric columns the members with ids 2 through 5
        /// are dropped, and the first remaining one is selected.
        /// </summary>
        private void FillOperator(bool IsNumeric)
        {
            IdNamePair[] arrOperator = EnumUtils.GetEnumMembers(Operator.None, true);

            if (!IsNumeric)
            {
                arrOperator = arrOperator.Where(p => p.ID < 2 || p.ID > 5).ToArray();
            }

            cmbOptions.ItemsSource = arrOperator;
            cmbOptions.SelectedValuePath = "Id";
            cmbOptions.DisplayMemberPath = "Name";
            if (cmbOptions.Items.Count > 0)
                cmbOptions.SelectedIndex = 0;
        }

        private void cmbColumn_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (cmbColumn.SelectedItem != null && cmbColumn.SelectedItem is IdNamePair && m_arrColumns!=null )
            {
                for (int iCount = 0; iCount < m_arrColumns.Length; iCount++)
                {
                    if (m_arrColumns[iCount].ID == (cmbColumn.SelectedItem as IdNamePair).ID)
                    {
                        m_iCurrentColumn = iCount;
                        // Decimal and Number columns get the full operator list; every other type
                        // gets the reduced one.
                        FillOperator(((MasterDataType)m_arrColumns[iCount].Tag == MasterDataType.Decimal || (MasterDataType)m_arrColumns[iCount].Tag == MasterDataType.Number)?true:false);
                        break;
                    }
                }
            }
            // Rebuilds the value list with no text filter for the new column.
            FillSearchData(string.Empty);
        }

        /// <summary>
        /// Rebuilds the value list from the report rows, keeping only values that contain the text
        /// regardless of case; an empty text matches every value.
        /// </summary>
        private void FillSearchData(string strText)
        {
            int iCount = 0, iCount2 = 0;
            int iIndex = 0;
            int iCountData = 0;
            string strValue = null;
            object[] arrData = null;
            ReportRowHeader objHeader = null;
            System.Windows.Controls.ListBoxItem objItem = null;
            lstItems.Items.Clear();
            if (m_arrReportData != null)
            {
                for (iCount = 0; iCount < m_arrReportData.Length; iCount++)
                {
                    arrData = m_arrReportData[iCount] as object[];

                    // A row with no header of its own keeps the header of the last row that had
                    // one.
                    if (arrData[0] != null && arrData[0].GetType() == typeof(ReportRowHeader))
                        objHeader = (ReportRowHeader)arrData[0];
                    iCountData = 0;
                    // Rows with no header, or with a Record, SubTotal or SubGroupTotal header, are
                    // searched; other row types are skipped.
                    if (objHeader == null || (objHeader != null && (objHeader.RowType == ReportRowType.Record ||
                         objHeader.RowType == ReportRowType.SubTotal || objHeader.RowType == ReportRowType.SubGroupTotal)))
                    {
                        if (m_iCurrentColumn == 0)
                        {
                            // Element 0 is skipped in all-columns mode because it holds the row
                            // header.
                            for (iCount2 = 1; iCount2 < arrData.Length; iCount2++)
                            {
                                strValue = ValidData(iCount2, arrData);
                                if (strValue.ToLower().Contains(strText.ToLower()))
                                {
                                    iIndex = IsAlreadyAdded(strValue, ref iCountData);
                                    // Empty values and "0" are never listed.
                                    if (strValue.Length > 0 && strValue != "0")
                                    {
                                        objItem = new System.Windows.Controls.ListBoxItem();
                                        objItem.Content = strValue;
                                        // The tag counts how often the value has occurred; a value
                                        // seen three times ends up as one entry tagged 3.
                                        objItem.Tag = iCountData;
                                        if (iIndex == -1)
                                            lstItems.Items.Add(objItem);
                                        else
                                            lstItems.Items[iIndex] = objItem;
                                    }
                                }
                            }
                        }
                        else
                        {
                            strValue = ValidData(m_iCurrentColumn, arrData);
                            if (strValue.ToLower().Contains(strText.ToLower()))
                            {
                                iIndex = IsAlreadyAdded(strValue, ref iCountData);
                                if (strValue.Length > 0 && strValue != "0")
                                {
                                    objItem = new System.Windows.Controls.ListBoxItem();
                                    objItem.Content = strValue;
                                    objItem.Tag = iCountData;
                                    if (iIndex == -1)
                                        lstItems.Items.Add(objItem);
                                    else
                                        lstItems.Items[iIndex] = objItem;
                                }
                            }
                        }
                    }
                    // Stops after the row that takes the list past 50 entries; in all-columns mode
                    // one row can add several.
                    if (lstItems.Items.Count > 50)
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the cell as display text: a numeric value in a Date column goes through Date
        /// with the current calendar type, other values through Convert.ToString; an index outside
        /// the column array gives an empty string.
        /// </summary>
        private string ValidData(int iCol, object[] arrData)
        {
            if (iCol > -1 && iCol < m_arrColumns.Length)
            {
                if (m_arrColumns[iCol].Tag != null && (MasterDataType)m_arrColumns[iCol].Tag == MasterDataType.Date && FConvert.IsNumeric(Convert.ToString(arrData[iCol])))
                {
                    return new Date(GeneralCommon.CalType) { Value = Convert.ToInt32(arrData[iCol]) }.ToString();
                }
                return Convert.ToString(arrData[iCol]);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the index of the first listed entry with the same text, or -1, and sets iCount
        /// to one more than the number of matches, counting the value about to be added.
        /// </summary>
        private int IsAlreadyAdded(string strValue, ref int iCount)
        {
            int iIndex = -1;
            iCount = 1;
            for (int iLoop = 0; iLoop < lstItems.Items.Count; iLoop++)
            {
                if (Convert.ToString((lstItems.Items[iLoop] as System.Windows.Controls.ListBoxItem).Content) == strValue)
                {
                    if (iIndex == -1)
                        iIndex = iLoop;
                    iCount = iCount + 1;
                }
            }
            return iIndex;
        }

        #endregion Private Method

        #region Click Event

        /// <summary>
        /// Gathers the text of each selected entry; with no selection the typed text is used, so an
        /// empty search box yields a single empty string.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            int iCount = 0;
            List<string> arrTexts = null;
            if (lstItems.SelectedItems != null)
            {
                arrTexts = new List<string>();
                for (iCount = 0; iCount < lstItems.SelectedItems.Count; iCount++)
                {
                    arrTexts.Add(Convert.ToString((lstItems.SelectedItems[iCount] as System.Windows.Controls.ListBoxItem).Content));
                }
                if (arrTexts.Count == 0)
                {
                    arrTexts.Add(this.txtSearch.Text);
                }
                SearchTexts = arrTexts.ToArray();
            }
            this.Close();
        }

        /// <summary>
        /// Closes with a false result and leaves SearchTexts unset.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        #endregion Click Event
    }
}
