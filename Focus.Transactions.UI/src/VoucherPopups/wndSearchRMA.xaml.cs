/*
 * Shows a popup list of RMA serial records for one product, lets the user tick rows up to a
 * quantity, and hands the ticked rows back through the RMASearchData property when OK is pressed.
 * The constructor stores the product, tag, body, reservation and date context that the Loaded
 * handler sends with the GetSavedRMAs request, so BatchTransactionId and InputRMANoBeforeQuantity
 * need to be set before the window loads. m_arrGridData is the shared row store: loading filters
 * it and preselects rows, the checkbox handlers change Select flags on its rows, and the search
 * box, show-all box and OK button rebind the list to it or to a subset. lblItems holds the running
 * count of ticked rows as text, and txtQuantity holds the target quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Common;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI.VoucherPopups
{
	/// <summary>
	/// Interaction logic for wndSearchRMA.xaml
	/// </summary>
	public partial class wndSearchRMA : FPopupWindow
	{
        private int m_iProductId;
        private int m_iInvTagId;
        /// <summary>
        /// Requested quantity. Zero means no fixed quantity; in that case the select-all handler
        /// takes the count from txtQuantity and may store it here.
        /// </summary>
        private decimal m_dQuantity;
        /// <summary>
        /// Serial numbers already chosen for this row. Grid rows with a matching SerialNo start
        /// ticked on load.
        /// </summary>
        private String[] m_arrRma;
        /// <summary>
        /// Serial numbers that are removed from the fetched rows on load, so they cannot be picked
        /// again here.
        /// </summary>
        private String[] m_arrPreviousRMANo;
        /// <summary>
        /// Rows returned by the server after filtering. The Select flags on these objects carry the
        /// user's ticks across every rebinding of the list.
        /// </summary>
        private RMASearchData[] m_arrGridData;
        private int m_iBodyId;
        /// <summary>
        /// When above zero, the list shows only reserved or ticked rows unless show-all is checked,
        /// and select-all ticks reserved rows before unreserved ones.
        /// </summary>
        private long m_iReserveTransId;
        private long m_iBatchTransactionId;
        /// <summary>
        /// When true, ticking a row can raise txtQuantity along with the count instead of being
        /// capped by it.
        /// </summary>
        private bool m_InputRMANoBeforeQuantity;
        private int m_iDate;

        /// <summary>
        /// Matches the shape of MouseEventArgs.GetPosition, so a mouse event's position method can
        /// be passed in and evaluated relative to each row container.
        /// </summary>
        private delegate Point GetPositionDelegate(IInputElement element);

        /// <summary>
        /// Result set by the OK button to the ticked rows. It stays null if the window is closed by
        /// Cancel or Escape.
        /// </summary>
        public RMASearchData[] RMASearchData { get; set; }

        public long BatchTransactionId
        {
            get { return m_iBatchTransactionId; }
            set { m_iBatchTransactionId = value; }
        }

        public bool InputRMANoBeforeQuantity
        {
            set { m_InputRMANoBeforeQuantity = value; }
        }

        /// <summary>
        /// Passed unchanged to the server with the RMA request.
        /// </summary>
        private String m_sOtherRowsBodyId = String.Empty;

		public wndSearchRMA()
		{
			this.InitializeComponent();
		}

        public wndSearchRMA(int iProductId, int iInvTagId, decimal dQuantity, String[] arrRMA, String[] arrPreviousRMANo, 
            int iBodyId, String sOtherRowsBodyId, long iReserveTransId, int iDate)
        {
            this.InitializeComponent();

            m_iProductId = iProductId;
            m_iInvTagId = iInvTagId;
            m_dQuantity = dQuantity;
            // Convert.ToInt32 rounds a fractional decimal to the nearest whole number, with ties
            // going to the even number, so 2.5 shows as 2 and 3.5 shows as 4.
            txtQuantity.Text = Convert.ToInt32(m_dQuantity).ToString();
            m_arrRma = arrRMA;
            m_iBodyId = iBodyId;
            m_arrPreviousRMANo = arrPreviousRMANo;
            m_iReserveTransId = iReserveTransId;
            m_sOtherRowsBodyId = sOtherRowsBodyId;
            m_iDate = iDate;
        }

        /// <summary>
        /// Walks the generated row containers and returns the index of the first whose bounds
        /// contain the point from getPosition. It returns -1 if no row matches or if any step
        /// throws.
        /// </summary>
        private int GetCurrentIndex(GetPositionDelegate getPosition)
        {
            try
            {
                int index = -1;
                for (int i = 0; i < lvSearchRMA.Items.Count; ++i)
                {
                    ListViewItem item = GetListViewItem(i);
                    if (this.IsMouseOverTarget(item, getPosition))
                    {
                        index = i;
                        break;
                    }
                }
                return index;
            }
            catch { return -1; }
        }

        private bool IsMouseOverTarget(Visual target, GetPositionDelegate getPosition)
        {
            try
            {
                // GetDescendantBounds is in the target's own coordinates, so the mouse point is
                // taken relative to the same element for Contains to compare like with like.
                Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
                Point mousePos = getPosition((IInputElement)target);
                return bounds.Contains(mousePos);
            }
            catch { return false; }
        }

        private ListViewItem GetListViewItem(int index)
        {
            try
            {
                // Row containers can only be looked up once the generator has built them. Before
                // that, null is returned, and IsMouseOverTarget then fails on that row and reports
                // false.
                if (lvSearchRMA.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                {
                    return null;
                }
                return lvSearchRMA.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
            }
            catch { return null; }
        }

        private void lvSearchRMA_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int index = GetCurrentIndex(e.GetPosition);
        }


        /// <summary>
        /// Keeps lblItems (the ticked count) and txtQuantity in step with one row's checkbox. A
        /// non-numeric quantity is first reset to 0 so the Convert calls below do not throw.
        /// </summary>
        private void chkSelect_Click(object sender, RoutedEventArgs e)
        {
            int iQty;
            if (!int.TryParse(txtQuantity.Text, out iQty)) txtQuantity.Text = "0";
            if ((sender as CheckBox).IsChecked == true)
            {
                // In this mode the quantity follows the ticks. For example, with quantity 2 and 2
                // ticked, a third tick makes both 3. Only when the quantity already exceeds the
                // count does a tick raise the count alone.
                if (m_InputRMANoBeforeQuantity)
                {
                    if (Convert.ToInt32(txtQuantity.Text) == 0)
                    {
                        lblItems.Content = Convert.ToString(Convert.ToInt32(lblItems.Content) + 1);
                        txtQuantity.Text = Convert.ToString(Convert.ToInt32(txtQuantity.Text) + 1);
                    }
                    else if (Convert.ToInt32(txtQuantity.Text) <= Convert.ToInt32(lblItems.Content))
                    {
                        lblItems.Content = Convert.ToString(Convert.ToInt32(lblItems.Content) + 1);
                        txtQuantity.Text = Convert.ToString(Convert.ToInt32(txtQuantity.Text) + 1);
                    }
                    else
                    {
                        lblItems.Content = Convert.ToString(Convert.ToInt32(lblItems.Content) + 1);
                    }
                }
                else
                {
                    // Otherwise the quantity is a cap. For example, with quantity 3 and 3 ticked,
                    // a fourth tick is refused with a message and the checkbox is unticked again.
                    if (Convert.ToInt32(txtQuantity.Text) > Convert.ToInt32(lblItems.Content))
                    {
                        lblItems.Content = Convert.ToString(Convert.ToInt32(lblItems.Content) + 1);
                    }
                    else
                    {
                        MessageBox.Show("Cannot select more than quantity", "RMA", MessageBoxButton.OK, MessageBoxImage.Hand);
                        (sender as CheckBox).IsChecked = false;
                    }
                }
            }
            else
            {
                // Unticking always lowers the count. In the follow-the-ticks mode it lowers the
                // quantity as well.
                if (!m_InputRMANoBeforeQuantity)
                {
                    lblItems.Content = Convert.ToString(Convert.ToInt32(lblItems.Content) - 1);
                }
                else
                {
                    lblItems.Content = Convert.ToString(Convert.ToInt32(lblItems.Content) - 1);
                    txtQuantity.Text = Convert.ToString(Convert.ToInt32(txtQuantity.Text) - 1);
                }
            }
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
                this.Close();
        }

        private void FPopupWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                btnCancel_Click(btnCancel, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Filters by a case-insensitive substring match on SerialNo against the whole row store,
        /// so while searching, the reserved-only view from loading is replaced; an all-blank box
        /// shows every row.
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (txtSearch.Text.Trim().Length > 0)
                {
                    // For example, typing "ab1" matches the serial "XAB12".
                    RMASearchData[] FilteredList = m_arrGridData.Where(p => p.SerialNo.ToUpper().Contains(txtSearch.Text.ToUpper())).ToArray();
                    lvSearchRMA.ItemsSource = FilteredList;
                }
                else
                {
                    lvSearchRMA.ItemsSource = m_arrGridData;
                }
            }
            catch (Exception ex)
            {
                string sMessage = ex.Message;
            }
        }

        /// <summary>
        /// Fetches the rows, drops serials already used elsewhere, preselects the current ones
        /// while counting them in lblItems, then chooses which rows to show. Nothing is fetched
        /// when the product id is not above zero, and any exception is swallowed.
        /// </summary>
        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                lblItems.Content = "0";
                if (m_iProductId > 0)
                {
                    // The argument order here is what the server method receives.
                    // BatchTransactionId only reaches it if set before this handler runs.
                    Output serOut = GlobalPref.CallServeRequest(TransMethods.GetSavedRMAs, m_iProductId, m_iInvTagId, m_iBodyId, m_iReserveTransId, m_sOtherRowsBodyId, m_iBatchTransactionId, m_iDate);
                    m_arrGridData = (RMASearchData[])serOut.ReturnData;
                    if (m_arrGridData != null && m_arrGridData.Length > 0)
                    {
                        if (m_arrPreviousRMANo.Length > 0)
                        {
                            List<RMASearchData> RMASearchDataList = new List<RMASearchData>();

                            bool isMatch = false;
                            
                            // Keeps each fetched row whose SerialNo is not in m_arrPreviousRMANo.
                            // isMatch is reset after every row so one match does not drop the rows
                            // after it.
                            for (int j = 0; j < m_arrGridData.Length; j++)
                            {
                                for (int i = 0; i < m_arrPreviousRMANo.Length; i++)
                                {
                                    if (m_arrGridData[j].SerialNo == m_arrPreviousRMANo[i])
                                    {
                                        isMatch = true;
                                        break;
                                    }
                                }
                                if(!isMatch)
                                {
                                    RMASearchDataList.Add(m_arrGridData[j]);
                                }
                                isMatch = false;
                            }
                            m_arrGridData = RMASearchDataList.ToArray();
                        }


                        if (m_arrRma != null && m_arrRma.Length > 0)
                        {
                            // Ticks and counts each grid row whose SerialNo equals a current
                            // serial, adding to the 0 set at the start of loading.
                            for (int i = 0; i < m_arrRma.Length; i++)
                            {
                                for (int j = 0; j < m_arrGridData.Length; j++)
                                {
                                    if (m_arrGridData[j].SerialNo == m_arrRma[i])
                                    {
                                        m_arrGridData[j].Select = true;
                                        lblItems.Content = Convert.ToString(Convert.ToInt32(lblItems.Content) + 1);
                                    }
                                }
                            }
                        }

                        // With a reservation, show-all is switched on when no row is reserved, or
                        // when every row is reserved and the body id is zero; otherwise only
                        // reserved or ticked rows are bound. The first two branches leave
                        // ItemsSource to the show-all box.
                        if (m_iReserveTransId > 0)
                        {
                            if (m_arrGridData.Where(p => p.bReserved == true).Count() == 0)
                            {
                                chkShowAllRMA.IsChecked = true;
                            }
                            // Allow to select other RMA, if it is not reserved as 
                            else if(m_arrGridData.Where(p => p.bReserved == false).Count() == 0 && m_iBodyId == 0)
                            {
                                chkShowAllRMA.IsChecked = true;
                            }
                            else
                            {
                                lvSearchRMA.ItemsSource = m_arrGridData.Where(p => p.bReserved == true || p.Select == true);
                            }
                        }
                        else
                        {
                            lvSearchRMA.ItemsSource = m_arrGridData;
                        }
                    }
                    else
                    {
                        FMessageBox.Show("No RMA Exist", "RMA", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clearing the search rebinds the list to the whole row store, so the result includes
        /// ticked rows that the search or the reserved-only view was hiding. The handler does not
        /// read its event args, so null is passed.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtSearch.Text = "";
                txtSearch_TextChanged(txtSearch, null);
                RMASearchData = lvSearchRMA.ItemsSource.OfType<RMASearchData>().Where(p => p.Select == true).ToArray();
                this.Close();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// When checked, clears all ticks, works out how many rows to tick (iCount), then ticks
        /// them. When unchecked, clears all ticks and restores the quantity box. In both cases the
        /// list is rebound at the end to a fresh array, so the ListView rebuilds its rows from the
        /// changed flags.
        /// </summary>
        private void chkSelctAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int iCount = 0;
                if ((sender as CheckBox).IsChecked == true)
                {
                    for (int i = 0; i < m_arrGridData.Length; i++)
                    {
                        m_arrGridData[i].Select = false;
                    }
                    lblItems.Content = "0";
                    // With no fixed quantity and an empty or zero box, every row is selected and
                    // the box is set to the row count; for example, 5 rows gives 5.
                    if (m_dQuantity == 0 && (txtQuantity.Text.Trim() == "" || txtQuantity.Text.Trim() == "0"))
                    {
                        iCount = m_arrGridData.Length;
                        txtQuantity.Text = iCount.ToString();
                    }
                    else if (m_dQuantity == 0)
                    {
                        // With no fixed quantity but a typed value, the typed value becomes
                        // m_dQuantity and iCount, capped at the row count; for example, 8 typed
                        // with 5 rows gives 5.
                        if (txtQuantity.Text.Trim() != "" || txtQuantity.Text.Trim() != "0")
                        {
                            m_dQuantity = Convert.ToInt32(txtQuantity.Text.Trim());
                            iCount = Convert.ToInt32(m_dQuantity);
                            if (m_arrGridData.Length >= iCount)
                            {

                            }
                            else
                                iCount = m_arrGridData.Length;
                        }
                    }
                    else
                    {
                        // With a fixed quantity, iCount is the typed value when it fits within the
                        // row count, and the row count otherwise. For example, 4 typed with 6 rows
                        // gives 4, and 9 typed gives 6. An empty box counts as 0.
                        iCount = m_arrGridData.Length >= Convert.ToInt32(txtQuantity.Text.Trim() == "" || txtQuantity.Text.Trim() == "0" ? "0" : txtQuantity.Text.Trim()) ?
                             Convert.ToInt32(txtQuantity.Text.Trim() == "" || txtQuantity.Text.Trim() == "0" ? "0" : txtQuantity.Text.Trim()) :
                             m_arrGridData.Length <= Convert.ToInt32(txtQuantity.Text.Trim() == "" || txtQuantity.Text.Trim() == "0" ? "0" : txtQuantity.Text.Trim()) ?
                             m_arrGridData.Length : Convert.ToInt32(m_dQuantity);

                        if (m_arrGridData.Length < iCount)
                            iCount = m_arrGridData.Length;
                    }

                    // Each of up to iCount passes ticks the first reserved unticked row. If the
                    // count is still under m_dQuantity, unreserved rows fill the gap. For example,
                    // with quantity 3, 2 reserved rows and 4 unreserved rows, both reserved rows
                    // are ticked and then one unreserved row, giving 3.
                    if (m_iReserveTransId > 0)
                    {
                        int iRows = 0;
                        for (int i = 0; i < iCount; i++)
                        {
                            for (int j = 0; j < m_arrGridData.Length; j++)
                            {
                                if (m_arrGridData[j].bReserved && m_arrGridData[j].Select == false)
                                {
                                    m_arrGridData[j].Select = true;
                                    iRows += 1;
                                    lblItems.Content = iRows.ToString();
                                    break;
                                }
                            }
                        }

                        // This compares against m_dQuantity, not iCount. When m_dQuantity is still
                        // 0 (the select-every-row branch), no unreserved rows are added.
                        if (Convert.ToInt32(lblItems.Content) < m_dQuantity)
                        {
                            iCount = Convert.ToInt32(m_dQuantity) - Convert.ToInt32(lblItems.Content);
                            for (int i = 0; i < iCount; i++)
                            {
                                for (int j = 0; j < m_arrGridData.Length; j++)
                                {
                                    if (m_arrGridData[j].bReserved == false && m_arrGridData[j].Select == false)
                                    {
                                        m_arrGridData[j].Select = true;
                                        iRows += 1;
                                        lblItems.Content = iRows.ToString();
                                        break;
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        // Without a reservation, the first iCount rows in store order are ticked.
                        for (int i = 0; i < iCount; i++)
                        {
                            m_arrGridData[i].Select = true;
                            lblItems.Content = (i + 1).ToString();
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < m_arrGridData.Length; i++)
                    {
                        m_arrGridData[i].Select = false;

                    }
                    lblItems.Content = 0;
                    // Restores the box to m_dQuantity, which may already hold a value typed before
                    // an earlier select-all.
                    txtQuantity.Text = m_dQuantity == 0 ? "0" : Convert.ToInt32(m_dQuantity).ToString();
                }
                lvSearchRMA.ItemsSource = m_arrGridData.ToArray();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Binds the reserved-or-ticked subset only when a reservation exists and the box is
        /// unchecked; in every other state all rows are shown. Ticks survive the switch because
        /// they live on the shared row objects.
        /// </summary>
        private void chkShowAllRMA_Checked(object sender, RoutedEventArgs e)
        {
            if (m_iReserveTransId > 0 && chkShowAllRMA.IsChecked == false)
            {
                lvSearchRMA.ItemsSource = m_arrGridData.Where(p => p.bReserved == true || p.Select == true);
            }
            else
            {
                lvSearchRMA.ItemsSource = m_arrGridData;
            }
        }
    }
}
