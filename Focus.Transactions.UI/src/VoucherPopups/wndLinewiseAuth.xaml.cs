/*
 * Shows the rows of a caller's body grid that have authorization entries and lets the user mark
 * rows to authorize, reject or stop, each with a remark, then sends those choices to the
 * transaction service. Window_Loaded copies the caller grid's columns and data into grdBody behind
 * a new editable Remarks column at index 0, moves each shared column's ArrayIndex up by one, and
 * records each shown row's BodyId. The Authorize, Reject, Stop and Undo handlers only colour rows
 * and record grid row indexes. btnOk_Click maps those indexes back to BodyIds and issues the
 * service requests. OK and Cancel both reverse the column shift before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// Interaction logic for wndLinewiseAuth.xaml
    /// </summary>
    public partial class wndLinewiseAuth : FControls.FPopupWindow
    {
        /// <summary>
        /// Caller's body grid. Its Column objects are added directly to grdBody, so the caller sees
        /// the ArrayIndex shift made on load until OK or Cancel reverses it.
        /// </summary>
        private FGrid m_objTemp;

        /// <summary>
        /// Picks the instruction text on load: 0, 1 and 2 each select a different resource string,
        /// and any other value leaves the label unchanged.
        /// </summary>
        private byte m_iPurpose;

        /// <summary>
        /// Sent with every service request. Its BodyData rows decide by RowType which auth entries
        /// are kept.
        /// </summary>
        private Transaction m_objTrans;
        /// <summary>
        /// Auth entries, matched to grid rows and to body rows by BodyId.
        /// </summary>
        private AuthData[] m_arrAuthData;

        /// <summary>
        /// These lists hold grid row indexes, not BodyIds. The Authorize, Reject and Stop handlers
        /// each remove the index from the other two lists, so a row sits in at most one of them.
        /// </summary>
        private List<int> lstAuth;
        private List<int> lstRej;
        private List<int> lstStop;

        /// <summary>
        /// BodyId of each grdBody row, in row order.
        /// </summary>
        private List<int> m_lstRowBodyIds = new List<int>();

        /// <summary>
        /// This constructor leaves m_objTemp, m_arrAuthData and the three lists null, and
        /// Window_Loaded and the button handlers dereference them, so they need the four-argument
        /// constructor.
        /// </summary>
        public wndLinewiseAuth()
        {
            InitializeComponent();
        }

        public wndLinewiseAuth(FGrid grdBod, byte iPurpose, Transaction objTrans, AuthData[] arrAuthData)
        {
            InitializeComponent();

            m_objTemp = grdBod;
            m_iPurpose = iPurpose;

            m_objTrans = objTrans;
            m_arrAuthData = arrAuthData;

            lstAuth = new List<int>();
            lstRej = new List<int>();
            lstStop = new List<int>();
        }

        /// <summary>
        /// All grid setup happens here, once the window has loaded, using the grid and auth data
        /// given to the constructor.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler makes every column except Remarks read-only.
            this.grdBody.CellEnter += new FGrid.CellEnterEventHandler(grdBody_CellEnter);
            this.grdBody.CellSelection = true;
            this.grdBody.RowHeaderVisible = true;
            this.grdBody.MultipleRowSelection = true;

            // Remarks is added first so it takes array index 0 of every new row. btnOk_Click reads
            // the remark back with GetText(row, 0).
            GridColumnDetails objDetails = new GridColumnDetails();
            objDetails.HeaderText = "Remarks";
            objDetails.ColumnType = GridColumnType.Note;
            objDetails.Name = "colAuth__Remarks";
            objDetails.TextLength = 255;
            objDetails.Width = 120;
            this.grdBody.AddColumnToGrid(objDetails);

            // The caller's own column objects are reused. Each is moved one array slot right so it
            // lines up with the shifted row data built below.
            for (int iCtr = 0; iCtr < m_objTemp.Columns.Count; iCtr++)
            {
                m_objTemp.Columns[iCtr].ArrayIndex++;
                this.grdBody.AddColumnToGrid(m_objTemp.Columns[iCtr]);
            }

            List<Object[]> lstTemp = new List<Object[]>();
            Object[][] arrTemp = m_objTemp.ArrayDataSource;
            // Each row gets one extra slot and its values are copied one slot to the right,
            // leaving slot 0 null for the remark. For example, a source row [12, A, 3] becomes
            // [null, 12, A, 3]. Every new row is sized from the first source row's width.
            Object[][] arrNew = new Object[arrTemp.Length][];
            for (int iCtr = 0; iCtr < arrTemp.Length; iCtr++)
            {
                arrNew[iCtr] = new Object[arrTemp[0].Length + 1];
            }
            for (int iCtr = 0; iCtr < arrTemp.Length; iCtr++)
            {
                for (int jCtr = 0; jCtr < arrTemp[0].Length; jCtr++)
                {
                    arrNew[iCtr][jCtr + 1] = arrTemp[iCtr][jCtr];
                }
            }

            // A source row is kept only when its slot-0 value, read as a BodyId, matches some auth
            // entry, and only the first row for each BodyId is kept. For example, rows with
            // BodyIds 5, 7, 5 and entries for 7 and 5 give grid row 0 = 5 and row 1 = 7, and the
            // second 5 is skipped. lstData becomes the row-to-BodyId map.
            List<int> lstData = new List<int>();
            for (int iCtr = 0; iCtr < arrTemp.Length; iCtr++)
            {
                for (int jCtr = 0; jCtr < m_arrAuthData.Length; jCtr++)
                {
                    if (Convert.ToInt32(arrTemp[iCtr][0]) == m_arrAuthData[jCtr].BodyId && !lstData.Contains(m_arrAuthData[jCtr].BodyId))
                    {
                        lstTemp.Add(arrNew[iCtr]);
                        lstData.Add(m_arrAuthData[jCtr].BodyId);
                    }
                }
            }

            m_lstRowBodyIds = lstData;
            this.grdBody.GridRows = lstTemp.Count;
            this.grdBody.ArrayDataSource = lstTemp.ToArray();

            // Rows are fixed because adding, inserting or deleting rows would break the positional
            // link between grid row indexes and m_lstRowBodyIds.
            this.grdBody.AllowUserToDeleteRows = false;
            this.grdBody.AllowUserToAddRows = false;
            this.grdBody.DonotAllowToInsertRow = true;
            this.grdBody.DataBind();

            btnRemove.Content = GlobalPref.GetResourceValueResx("Clear");
            btnSelAll.Content = GlobalPref.GetResourceValueResx("btnSelectAll");
            btnAuthorize.Content = GlobalPref.GetResourceValueResx("Authorize");
            btnReject.Content = GlobalPref.GetResourceValueResx("Reject");
            btnStop.Content = GlobalPref.GetResourceValueResx("Stop");
            btnOk.Content = GlobalPref.GetResourceValueResx("Apply");
            switch (m_iPurpose)
            {
                case 0:
                    lblInstruction.Content = GlobalPref.GetResourceValueResx("AuthIns1");
                    break;
                case 1:
                    lblInstruction.Content = GlobalPref.GetResourceValueResx("AuthIns2");
                    break;
                case 2:
                    lblInstruction.Content = GlobalPref.GetResourceValueResx("AuthIns3");
                    break;
            }
            btnCancel.Content = GlobalPref.GetResourceValueResx("btnCancel");
        }

        /// <summary>
        /// Only column 0, the Remarks note column added on load, stays editable.
        /// </summary>
        private void grdBody_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            if (e.ColumnIndex != 0)
            {
                e.ReadOnly = true;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // When no row is marked, the click does nothing and the window stays open.
            if (this.lstAuth.Count == 0 && this.lstRej.Count == 0 && this.lstStop.Count == 0)
            {
                return;
            }

            List<AuthData> lstAD = new List<AuthData>();

            List<AuthData> lstDisApprove = new List<AuthData>();
            List<AuthData> lstStopApprove = new List<AuthData>();

            // Entries whose body row is not a Product row are dropped. Entries with no matching
            // body row stay in the list. The grid row indexes stored in lstAuth, lstRej and
            // lstStop are then mapped to their rows' BodyIds to select entries from this list.
            List<AuthData> lstNextData = m_arrAuthData.ToList();
            // RemoveAt(iCtr--) steps the index back so the element that slides into the freed slot
            // is still checked.
            for (int iCtr = 0; iCtr < lstNextData.Count; iCtr++)
            {
                for (int iCtr1 = 0; iCtr1 < m_objTrans.BodyData.Length; iCtr1++)
                {
                    if (m_objTrans.BodyData[iCtr1].BodyId == lstNextData[iCtr].BodyId)
                    {
                        if (m_objTrans.BodyData[iCtr1].RowType == _RowType.Product)
                        {
                            break;
                        }
                        else
                        {
                            lstNextData.RemoveAt(iCtr--);
                            break;
                        }
                    }
                }
            }

            // Each authorized grid row is turned into its BodyId. Every remaining entry with that
            // BodyId takes the row's remark text and joins lstAD, so one row can yield several
            // entries. The remark is set on the entry objects themselves, which are shared with
            // m_arrAuthData.
            for (int iCtr = 0; iCtr < lstAuth.Count; iCtr++)
            {
                for (int iCtr1 = 0; iCtr1 < lstNextData.Count; iCtr1++)
                {
                    if (lstNextData[iCtr1].BodyId == m_lstRowBodyIds[lstAuth[iCtr]])
                    {
                        lstNextData[iCtr1].Remarks = Convert.ToString(this.grdBody.GetText(lstAuth[iCtr], 0));
                        lstAD.Add(lstNextData[iCtr1]);
                    }
                }
            }

            // Same mapping for rejected rows, into lstDisApprove.
            for (int iCtr = 0; iCtr < lstRej.Count; iCtr++)
            {
                for (int iCtr1 = 0; iCtr1 < lstNextData.Count; iCtr1++)
                {
                    if (lstNextData[iCtr1].BodyId == m_lstRowBodyIds[lstRej[iCtr]])
                    {
                        lstNextData[iCtr1].Remarks = Convert.ToString(this.grdBody.GetText(lstRej[iCtr], 0));
                        lstDisApprove.Add(lstNextData[iCtr1]);
                    }
                }
            }

            // Same mapping for stopped rows, into lstStopApprove.
            for (int iCtr = 0; iCtr < lstStop.Count; iCtr++)
            {
                for (int iCtr1 = 0; iCtr1 < lstNextData.Count; iCtr1++)
                {
                    if (lstNextData[iCtr1].BodyId == m_lstRowBodyIds[lstStop[iCtr]])
                    {
                        lstNextData[iCtr1].Remarks = Convert.ToString(this.grdBody.GetText(lstStop[iCtr], 0));
                        lstStopApprove.Add(lstNextData[iCtr1]);
                    }
                }
            }

            // Requests go out in the order reject, stop, authorize. For each one, the header's
            // ModifiedBy is set to the current user only for the call and then put back, so the
            // caller's transaction keeps its own value.
            if (lstDisApprove.Count > 0)
            {
                int iModifiedBy = m_objTrans.Header.ModifiedBy;
                m_objTrans.Header.ModifiedBy = GlobalPref.iUserId;
                Connection.CallServeRequest(ServiceType.Transaction, TransMethods.Disapprove, m_objTrans, lstDisApprove.ToArray());
                m_objTrans.Header.ModifiedBy = iModifiedBy;
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, "Transaction rejected", "");
            }

            if (lstStopApprove.Count > 0)
            {
                int iModifiedBy = m_objTrans.Header.ModifiedBy;
                m_objTrans.Header.ModifiedBy = GlobalPref.iUserId;
                Connection.CallServeRequest(ServiceType.Transaction, TransMethods.StopApprove, m_objTrans, lstStopApprove.ToArray());
                m_objTrans.Header.ModifiedBy = iModifiedBy;
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, "Transaction stopped", "");
            }

            if (lstAD.Count > 0)
            {
                int iModifiedBy = m_objTrans.Header.ModifiedBy;
                m_objTrans.Header.ModifiedBy = GlobalPref.iUserId;

                // The reply's ReturnData is read as IdNamePair[]. Entry 0's Tag carries the
                // outcome, and any later entries drive the mail sending below.
                Output objOut = (Output)Connection.CallServeRequest(ServiceType.Transaction, TransMethods.Authorize, m_objTrans, lstAD.ToArray());
                m_objTrans.Header.ModifiedBy = iModifiedBy;
                
                IdNamePair[] arrData = objOut.ReturnData as IdNamePair[];
                // When entry 0's Tag is set, it is cast to bool[] and its length, not its
                // contents, picks the message: 1 approval limit, 2 or 3 credit limit, 4 stock, 5
                // budget, 6 bills. Any other length shows nothing, and in all these cases no
                // success status is set.
                if (arrData != null && arrData.Length > 0 && arrData[0].Tag != null)
                {
                    bool[] arrZero = (bool[])arrData[0].Tag;
                    if (arrZero.Length == 1)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgApprLimitExhausted"), "Focus9", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else if (arrZero.Length == 2)
                    {
                        FMessageBox.Show("Authorizing this voucher would exceed the credit limit. It cannot be authorized.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                    else if (arrZero.Length == 3)
                    {
                        FMessageBox.Show("Authorizing this voucher has exceeded the credit limit.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else if (arrZero.Length == 4)
                    {
                        FMessageBox.Show("Authorizing this voucher would make stock negative. It cannot be authorized.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else if (arrZero.Length == 5)
                    {
                        FMessageBox.Show("Authorizing this voucher would make budget negative. It cannot be authorized.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else if (arrZero.Length == 6)
                    {
                        FMessageBox.Show("Authorizing this voucher would make bills negative. It cannot be authorized.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, "Document authorized", "");
                }

                // Every entry after the first triggers one SendAuthMail call with its ID and its
                // Name as a one-element string array. The default subject and body text are passed
                // only when that entry's Tag is null; otherwise both are empty strings.
                if (arrData != null && arrData.Length > 1)
                {
                    wndVoucherLayout objVoucher = new wndVoucherLayout();
                    for (int iCtr = 1; iCtr < arrData.Length; iCtr++)
                    {
                        objVoucher.SendAuthMail(m_objTrans, arrData[iCtr].ID, new string[] { arrData[iCtr].Name }, arrData[iCtr].Tag == null ? "Focus9 Document" : "", arrData[iCtr].Tag == null ? "Please find attached the document." : "");
                    }
                }
            }

            // Reverses the ArrayIndex shift from Window_Loaded on the caller's shared column
            // objects. Without it, the caller's grid would keep reading every column one slot off.
            for (int iCtr = 0; iCtr < m_objTemp.Columns.Count; iCtr++)
            {
                m_objTemp.Columns[iCtr].ArrayIndex--;
            }
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Decides whether to select or clear by comparing the button's current label with the
        /// Select All resource text, then flips the label.
        /// </summary>
        private void btnSelAll_Click(object sender, RoutedEventArgs e)
        {
            bool bSelect = ((Button)btnSelAll).Content == GlobalPref.GetResourceValueResx("btnSelectAll");
            ((Button)btnSelAll).Content = bSelect ? GlobalPref.GetResourceValueResx("btnUnSelectAll") : GlobalPref.GetResourceValueResx("btnSelectAll");
            if (bSelect)
            {
                this.grdBody.SelectAll();
            }
            else
            {
                this.grdBody.UnSelectAll();
            }
        }

        /// <summary>
        /// Colours each selected row green and records its index for authorizing, adding it at most
        /// once and taking it out of the reject and stop lists. Nothing happens when no row is
        /// selected. The selection is cleared afterwards, so the Select All label is reset to
        /// match.
        /// </summary>
        private void btnAuthorize_Click(object sender, RoutedEventArgs e)
        {
            if (grdBody.SelectedRowIndex == null)
            {
                return;
            }

            System.Windows.Media.Brush brNormal = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 179, 0));

            for (int iCtr = 0; iCtr < this.grdBody.SelectedRowIndex.Length; iCtr++)
            {
                this.grdBody.SetRowColor(this.grdBody.SelectedRowIndex[iCtr], brNormal);
                if (this.lstAuth.Where(p => (p == this.grdBody.SelectedRowIndex[iCtr])).ToArray().Length == 0)
                {
                    this.lstAuth.Add(this.grdBody.SelectedRowIndex[iCtr]);
                }
                this.lstRej.Remove(this.grdBody.SelectedRowIndex[iCtr]);
                this.lstStop.Remove(this.grdBody.SelectedRowIndex[iCtr]);
            }

            this.grdBody.UnSelectAll();
            ((Button)btnSelAll).Content = GlobalPref.GetResourceValueResx("btnSelectAll");
        }

        /// <summary>
        /// Same as authorize, but rows turn light red and their indexes go into lstRej.
        /// </summary>
        private void btnReject_Click(object sender, RoutedEventArgs e)
        {
            if (grdBody.SelectedRowIndex == null)
            {
                return;
            }

            System.Windows.Media.Brush brNormal = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 98, 98));

            for (int iCtr = 0; iCtr < this.grdBody.SelectedRowIndex.Length; iCtr++)
            {
                this.grdBody.SetRowColor(this.grdBody.SelectedRowIndex[iCtr], brNormal);
                if (this.lstRej.Where(p => (p == this.grdBody.SelectedRowIndex[iCtr])).ToArray().Length == 0)
                {
                    this.lstRej.Add(this.grdBody.SelectedRowIndex[iCtr]);
                }
                this.lstAuth.Remove(this.grdBody.SelectedRowIndex[iCtr]);
                this.lstStop.Remove(this.grdBody.SelectedRowIndex[iCtr]);
            }

            this.grdBody.UnSelectAll();
            ((Button)btnSelAll).Content = GlobalPref.GetResourceValueResx("btnSelectAll");
        }

        /// <summary>
        /// Same pattern: rows turn orange and their indexes go into lstStop.
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            if (grdBody.SelectedRowIndex == null)
            {
                return;
            }

            for (int iCtr = 0; iCtr < this.grdBody.SelectedRowIndex.Length; iCtr++)
            {
                this.grdBody.SetRowColor(this.grdBody.SelectedRowIndex[iCtr], System.Windows.Media.Brushes.Orange);
                if (this.lstStop.Where(p => (p == this.grdBody.SelectedRowIndex[iCtr])).ToArray().Length == 0)
                {
                    this.lstStop.Add(this.grdBody.SelectedRowIndex[iCtr]);
                }
                this.lstRej.Remove(this.grdBody.SelectedRowIndex[iCtr]);
                this.lstAuth.Remove(this.grdBody.SelectedRowIndex[iCtr]);
            }

            this.grdBody.UnSelectAll();
            ((Button)btnSelAll).Content = GlobalPref.GetResourceValueResx("btnSelectAll");
        }

        /// <summary>
        /// Returns the selected rows to white and drops them from all three lists, so btnOk_Click
        /// ignores them.
        /// </summary>
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            if (grdBody.SelectedRowIndex == null)
            {
                return;
            }

            for (int iCtr = 0; iCtr < this.grdBody.SelectedRowIndex.Length; iCtr++)
            {
                this.grdBody.SetRowColor(this.grdBody.SelectedRowIndex[iCtr], System.Windows.Media.Brushes.White);
                this.lstStop.Remove(this.grdBody.SelectedRowIndex[iCtr]);
                this.lstRej.Remove(this.grdBody.SelectedRowIndex[iCtr]);
                this.lstAuth.Remove(this.grdBody.SelectedRowIndex[iCtr]);
            }

            this.grdBody.UnSelectAll();
            ((Button)btnSelAll).Content = GlobalPref.GetResourceValueResx("btnSelectAll");
        }

        /// <summary>
        /// Closes with DialogResult false after undoing the column shift. No service request is
        /// made, and remarks typed into the grid go nowhere.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            for (int iCtr = 0; iCtr < m_objTemp.Columns.Count; iCtr++)
            {
                m_objTemp.Columns[iCtr].ArrayIndex--;
            }
            this.DialogResult = false;
            this.Close();
        }
    }
}
