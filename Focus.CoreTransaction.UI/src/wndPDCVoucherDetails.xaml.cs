/*
 * Shows post-dated cheque vouchers that match a filter, one page at a time, and lets the user
 * reassign banks or voucher numbers and submit the selected vouchers for conversion. On the first
 * Loaded event the host-supplied m_lstPDCDtls is unpacked into seven settings. The filter is then
 * built and the grid customization fetched, with defaults seeded when no column is visible.
 * btnFilter_Click resets paging and calls LoadDetils, which requests one page from the server into
 * m_lstPDCVoucherDtls. CreateGridColumns then rebuilds the columns and wraps that list in records,
 * the collection bound to grdTest. Selection, bank and number edits act on records, and
 * btnOk_Click sends eligible selected rows to the server, drops the converted ones and reloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using FControls;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.RD.DataStructs;
using Focus.Security.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Common;
using Focus.Conn;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Class to display Post dated cheque vouchers.
    /// </summary>
    public partial class wndPDCVoucherDetails : Grid
    {
        #region Declarations

        #region Private
        /// <summary>
        /// Guards CustomWindow_Loaded so the unpacking and first load run once, even if the Loaded
        /// event fires again for the same instance.
        /// </summary>
        private bool m_bIsLoaded;
        /// <summary>
        /// Conversion settings unpacked from element 3 of m_lstPDCDtls. The whole array is sent
        /// with every page request and with the save request. LoadPDCDetails matches each row's
        /// VoucherType against PDCDocNo here, and LoadDetils stores the customization list on
        /// element 0, so the array must hold at least one entry.
        /// </summary>
        private PDCConversionDetails[] m_arrobjPdcDet;
        /// <summary>
        /// Integer-encoded as-on date. It seeds the default iDueDate filter and is sent with each
        /// page request.
        /// </summary>
        private int m_iAsOnDate;
        /// <summary>
        /// Integer-encoded post-on date. btnOk_Click compares each selected row's MaturityDate
        /// against it to decide which rows are sent for conversion.
        /// </summary>
        private int m_iPostOnDate;
        private bool m_bIsPostOnDateChecked;
        private bool m_bIsReassignChecked;
        private bool m_bReversePosting;
        /// <summary>
        /// Account id that reverse posting writes into the debit or credit side, depending on the
        /// voucher type and the sign of the amount.
        /// </summary>
        private int m_iBankIdForReversePosting;
        /// <summary>
        /// Action ids granted to this screen. LoadActions searches them, so the parameterless
        /// constructor leaves them null.
        /// </summary>
        private int[] m_arrActionId;
        /// <summary>
        /// Rows per page, recomputed from the border height on every filter and sent as the page
        /// size.
        /// </summary>
        private int m_iTotalRows;
        private ObservableCollection<GridFields> m_Fields;
        /// <summary>
        /// The rows bound to grdTest and the source of every Select flag the buttons read.
        /// CreateGridColumns and SetData rebuild it from m_lstPDCVoucherDtls. btnApply_Click
        /// replaces it with edited copies, so a reload discards those edits.
        /// </summary>
        private ObservableCollection<PDCDetails> records = new ObservableCollection<PDCDetails>();
        private string m_strVoucherPrefix = string.Empty;
        /// <summary>
        /// Sent as the requested page number. After each load it is overwritten with the server's
        /// Status value, which CreateGridColumns and SetData then use as the navigator's TotalPage.
        /// </summary>
        private int m_iPageNo = 1;
        /// <summary>
        /// Last page the user moved to through the navigator. btnCustomize_Click copies it back
        /// into m_iPageNo so the reload stays on that page.
        /// </summary>
        private int m_iCurrentPage;
        /// <summary>
        /// True when any conversion setting has chkVoucherNo set. It hides the change-numbers
        /// button, is sent to the server and picks the suffix branch in LoadPDCDetails.
        /// </summary>
        private bool m_bChkVNo;
        #endregion

        #region Public
        /// <summary>
        /// Must be set by the host before the Loaded event to a List&lt;IdNamePair&gt; with at
        /// least seven entries, in the Tag order read by CustomWindow_Loaded; a different type or a
        /// shorter list throws there.
        /// </summary>
        public object m_lstPDCDtls { get; set; }
        /// <summary>
        /// Rows of the current page as returned by the server, before any bank edits. Converted
        /// rows are removed from it after a save.
        /// </summary>
        public List<PDCDetails> m_lstPDCVoucherDtls;
        /// <summary>
        /// Every customizable grid field for this screen, where Exist marks a visible column.
        /// CreateGridColumns reads it without a null check, so GetCustomizationFields must have run
        /// before the grid is built.
        /// </summary>
        private PDCGridCustomization[] m_arrAllFields;
        /// <summary>
        /// Screen id sent when grid customization is read and saved, so the layout is stored per
        /// screen.
        /// </summary>
        private ScreenTypeId m_objScreenTypeId;
        private CalendarType m_objCalType;
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public wndPDCVoucherDetails()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="arrActionId">Action indexs</param>
        public wndPDCVoucherDetails(int[] arrActionId)
        {
            // Loads the XAML-defined controls. This must come before SetData, which touches
            // grdTest, grdMain and pnPages.
            InitializeComponent();
            m_arrActionId = arrActionId;
            // Fixes which customization set this instance reads and writes.
            m_objScreenTypeId = ScreenTypeId.ConversionOfPdcVouchers;
            // Builds the fixed default columns at construction. m_lstPDCVoucherDtls is still null
            // here, so records starts empty and ItemsSource is not assigned.
            SetData();
        }

        #endregion

        #region Events

        /// <summary>
        /// Function to execute when window is loaded
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">RoutedEventArgs. </param>
        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Every later step depends on the settings unpacked below, so they are read exactly
            // once.
            if (!m_bIsLoaded)
            {
                m_bIsLoaded = true;
                // Each Tag is read by position, so the host must fill the list in this order:
                // as-on date, post-on-date flag, post-on date, conversion settings array, reassign
                // flag, reverse-posting flag, bank id.
                List<IdNamePair> lstIdNamePair = (List<IdNamePair>)m_lstPDCDtls;
                m_iAsOnDate = Convert.ToInt32(lstIdNamePair[0].Tag);
                m_bIsPostOnDateChecked = Convert.ToBoolean(lstIdNamePair[1].Tag);
                m_iPostOnDate = Convert.ToInt32(lstIdNamePair[2].Tag);
                m_arrobjPdcDet = (PDCConversionDetails[])lstIdNamePair[3].Tag;
                m_bIsReassignChecked = Convert.ToBoolean(lstIdNamePair[4].Tag);
                m_bReversePosting = Convert.ToBoolean(lstIdNamePair[5].Tag);
                m_iBankIdForReversePosting = Convert.ToInt32(lstIdNamePair[6].Tag);
                // Runs after m_iAsOnDate is set, because the default date filter and its initial
                // query are built from it.
                FormFilterGrid();

                // If any conversion setting asks for voucher-number checking, manual renumbering
                // is hidden, and the flag travels with every page request.
                if (m_arrobjPdcDet.Where(p => p.chkVoucherNo == true).ToArray().Length > 0)
                {
                    btnChangeVoucherNumbers.Visibility = Visibility.Hidden;
                    m_bChkVNo = true;
                }
                // Order matters. The customization must be fetched before a default can be saved,
                // and both must finish before btnFilter_Click, whose load ends in
                // CreateGridColumns reading m_arrAllFields.
                GetCustomizationFields();
                SaveDefaultGridCustomization();
                // Resets to page one and loads the first page. CreateGridColumns runs again
                // afterwards, and the focus moves to the filter control.
                btnFilter_Click(sender, e);
                CreateGridColumns();
                this.strAdvFilter.Focus();
            }
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// method to enable disable buttons
        /// </summary>
        private void EnableDisableButtons()
        {
        }

        /// <summary>
        /// method to load action
        /// </summary>
        /// <param name="ActionId">ActionId</param>
        /// <returns></returns>
        private bool LoadActions(MenuActions ActionId)
        {
            // Returns true when the numeric value of ActionId occurs anywhere in m_arrActionId.
            // For example, an array {3, 7} gives true only for actions whose value is 3 or 7.
            return m_arrActionId.Where(p => p == (int)ActionId).Count() > 0;
        }

        /// <summary>
        /// Method to load PDC details
        /// </summary>
        /// <param name="strQuery"></param>
        /// <returns></returns>
        private PDCDetails[] LoadPDCDetails(string strQuery)
        {
            // Returns the raw server rows, or null when an exception is caught. As a side effect
            // it rebuilds m_lstPDCVoucherDtls with one merged row per voucher and cheque number,
            // and it resets m_iPageNo from the response Status.
            PDCDetails[] arrPDCDetails = null;
            try
            {
                List<GridFields> objFields = new List<GridFields>();
                string[] strTransactionIds = null;
                // The field list sent to the server is built only when customization has been
                // loaded; otherwise an empty list is sent.
                if (m_arrAllFields != null && m_arrAllFields.Length > 0)
                {
                    for (int h = 0; h < m_arrobjPdcDet.Length; h++)
                    {
                        // Gives every conversion setting the same array of visible customization
                        // fields, so element 0 can drive the field matching below.
                        m_arrobjPdcDet[h].PDCGridCustomization = m_arrAllFields.Where(p => p.Exist == true).ToArray();
                    }

                    List<VWVoucherFields> lstVoucherFields = new List<VWVoucherFields>();
                    VWVoucherFields[] arrVWVoucherFields = null;

                    bool bExist = false;

                    lstVoucherFields = ((VWVoucherFields[])Connection.CallServeRequest(ServiceType.Transactions, TransMethods.GetVoucherFields, VTTYPE.PDC, GlobalPref.CompId, 0).ReturnData).ToList();
                    // Keeps only PDC voucher fields whose iFieldId has at least one of the four
                    // tested bit values set.
                    lstVoucherFields = lstVoucherFields.Where(p => ((p.iFieldId & 16777216) > 0 || (p.iFieldId & 33554432) > 0 || (p.iFieldId & 67108864) > 0 || (p.iFieldId & 134217728) > 0)).ToList();


                    // Cheque-discounting fields are filtered by the same four bit values and
                    // merged in by name. A name already present from the PDC list is kept and the
                    // discounting duplicate is skipped.
                    arrVWVoucherFields = (VWVoucherFields[])(Connection.CallServeRequest(ServiceType.Transactions, TransMethods.GetVoucherFields, VTTYPE.CHEQUEDISCOUNTING, GlobalPref.CompId, 0).ReturnData);

                    if (arrVWVoucherFields != null)
                    {
                        arrVWVoucherFields = arrVWVoucherFields.Where(p => ((p.iFieldId & 16777216) > 0 || (p.iFieldId & 33554432) > 0 || (p.iFieldId & 67108864) > 0 || (p.iFieldId & 134217728) > 0)).ToArray();
                    }

                    foreach (var item in arrVWVoucherFields)
                    {
                        if (lstVoucherFields.Count(p => p.sFieldName == item.sFieldName) <= 0)
                        {
                            lstVoucherFields.Add(item);
                        }
                    }

                    // Walks the visible customization fields in their stored order and pairs each
                    // with the first voucher field of the same name, so objFields follows the
                    // user's column order. Names with no voucher field are left out.
                    foreach (PDCGridCustomization strFieldName in m_arrobjPdcDet[0].PDCGridCustomization)
                    {
                        foreach (VWVoucherFields VchrFields in lstVoucherFields)
                        {
                            if (VchrFields.sFieldName == strFieldName.sFieldName)
                            {
                                if (strFieldName.Exist)
                                    bExist = true;
                                else
                                    bExist = false;

                                objFields.Add(new GridFields()
                                {
                                    FieldId = VchrFields.iFieldId,
                                    FieldName = VchrFields.sFieldName,
                                    Caption = VchrFields.sCaption,
                                    IsSelected = bExist,
                                    IsBody = VchrFields.bBody
                                });
                                break;
                            }
                        }
                    }
                }

                // Requests one page with the as-on and post-on dates, the conversion settings, the
                // filter text, the page number and size, the field list, and the user and language
                // ids.
                Output op = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.GetPDCVoucherDetails, m_iAsOnDate, m_bIsPostOnDateChecked, m_iPostOnDate, m_arrobjPdcDet, strQuery, m_iPageNo, m_iTotalRows, objFields, GlobalPref.UserId, GlobalPref.LanguageId);
                if (op.ReturnData != null)
                {
                    arrPDCDetails = (PDCDetails[])op.ReturnData;
                }

                // A non-empty message is treated as an error and the merging below is skipped, so
                // m_lstPDCVoucherDtls keeps its previous contents.
                if (op.Message != string.Empty)
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.StatusError, op.Message, op.Message);
                }
                else if (arrPDCDetails != null && arrPDCDetails.Length > 0)
                {
                    m_lstPDCVoucherDtls = new List<PDCDetails>();
                    PDCDetails[] arrSecondRecord = null;
                    // From here on m_iPageNo holds the server Status, which the grid later uses as
                    // the total page count.
                    m_iPageNo = Convert.ToInt32(op.Status);
                    for (int i = 0; i < arrPDCDetails.Length; i++)
                    {
                        // Finds the conversion setting whose PDCDocNo equals this row's
                        // VoucherType. With no match, the row keeps its server numbering and
                        // accounts.
                        PDCConversionDetails[] arrMatchVoucher = m_arrobjPdcDet.Where(p => p.PDCDocNo == arrPDCDetails[i].VoucherType).ToArray();
                        //Getting the Actual Voucher Type of Reassigned Voucher.
                        string strActualVoucherType = string.Empty;
                        if (arrMatchVoucher != null && arrMatchVoucher.Length > 0)
                        {
                            // The returned string is used as the reassigned voucher number for
                            // this row, based on the setting's prefix and converted document type,
                            // the check flag and the row's voucher number.
                            op = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.GetActualVTType, arrMatchVoucher[0].Prefix, arrMatchVoucher[0].ConvertedDocNo, m_bChkVNo, arrPDCDetails[i].VoucherNo);
                            strActualVoucherType = "";
                            strActualVoucherType = (string)op.ReturnData;
                            // Settings of the converted voucher type. Only their VoucherSeries is
                            // read, in the branch taken when voucher-number checking is off.
                            VWVoucherSettings objVoucherSettings = (VWVoucherSettings)Connection.CallServeRequest(ServiceType.Transactions, TransMethods.GetVoucherSettings, arrPDCDetails[i].ConvertedVoucherType).ReturnData;
                            //Setting the Re Assigned Voucher Number
                            if (strActualVoucherType != "")
                            {
                                // With checking on, rows sharing VoucherType and VoucherNo get
                                // distinct suffixes. For example, if both rows of voucher 10
                                // receive "A5", the list is ["A5","A5"]; at j = 1 the match
                                // becomes "10-1", or "10-2" when entry 1 already reads "10-1".
                                if (m_bChkVNo == true)
                                {
                                    arrPDCDetails[i].ReassignedVNo = strActualVoucherType;
                                    strTransactionIds = arrPDCDetails.Where(p => (p.VoucherType == arrPDCDetails[i].VoucherType && p.ReassignedVNo != null && p.VoucherNo == arrPDCDetails[i].VoucherNo)).Select(p => p.ReassignedVNo).ToArray<string>();
                                    for (int j = 0; j <= strTransactionIds.Length - 1; j++)
                                    {
                                        if (j > 0)
                                        {
                                            if (arrPDCDetails[i].ReassignedVNo == strTransactionIds[j])
                                            {
                                                string strReassignedVNo = "";
                                                strReassignedVNo = arrPDCDetails[i].VoucherNo + "-" + j.ToString();
                                                if (strTransactionIds[j] == strReassignedVNo)
                                                {
                                                    strReassignedVNo = arrPDCDetails[i].VoucherNo + "-" + (j + 1).ToString();
                                                }
                                                arrPDCDetails[i].ReassignedVNo = strReassignedVNo;
                                            }
                                        }
                                    }
                                    // Every row whose ConvertedVoucherType equals the matched
                                    // setting's ConvertedDocNo then gets this row's VoucherNo as
                                    // its reassigned number, overwriting the suffix just computed
                                    // when the types coincide.
                                    for (int k = 0; k < arrPDCDetails.Length; k++)
                                        if (arrPDCDetails[k].ConvertedVoucherType == arrMatchVoucher[0].ConvertedDocNo)
                                        {
                                            arrPDCDetails[k].ReassignedVNo = arrPDCDetails[i].VoucherNo;
                                        }
                                }
                                else
                                {
                                    // Taken when the converted type's settings have a null
                                    // VoucherSeries. The reassigned number is then derived from
                                    // the actual number instead of a series.
                                    if (objVoucherSettings.VoucherSeries == null || objVoucherSettings.VoucherSeries.Count() < 0)
                                    {
                                        string strRenumber;
                                        // When the server value differs from the prefix, the
                                        // number used is whatever FConvert.GetNextNo returns for
                                        // it; otherwise the prefix itself is used.
                                        if (strActualVoucherType != arrMatchVoucher[0].Prefix)
                                            strRenumber = FConvert.GetNextNo(strActualVoucherType);
                                        else
                                            strRenumber = arrMatchVoucher[0].Prefix;

                                        for (int k = 0; k < arrPDCDetails.Length; k++)
                                            if (arrPDCDetails[k].ConvertedVoucherType == arrMatchVoucher[0].ConvertedDocNo)
                                            {
                                                // Applies the derived number to every row of the
                                                // converted document type. A null result falls back
                                                // to "1".
                                                arrPDCDetails[k].ReassignedVNo = (strRenumber == null) ? "1" : strRenumber;
                                            }
                                    }
                                }
                            }

                            //If Reverse posting Checked then debit and credit accounts are interchanging.
                            if (m_bReversePosting)
                            {
                                // Payments: a positive SumAmt moves the old debit account to
                                // credit and makes the bank the debit account. For example, with
                                // Debit 12, Credit 40, bank 7 and SumAmt 500, the result is Credit
                                // 12 and Debit 7. Otherwise only the debit side becomes the bank.
                                if (arrPDCDetails[i].ConvertedVoucherType == (int)VTTYPE.PAYMENT)
                                {
                                    if (arrPDCDetails[i].SumAmt > 0)
                                    {
                                        arrPDCDetails[i].CreditAccount = arrPDCDetails[i].DebitAccount;
                                        arrPDCDetails[i].DebitAccount = m_iBankIdForReversePosting;
                                    }
                                    else
                                    {
                                        arrPDCDetails[i].CreditAccount = arrPDCDetails[i].CreditAccount;
                                        arrPDCDetails[i].DebitAccount = m_iBankIdForReversePosting;
                                    }
                                }
                                else
                                {
                                    // Other types mirror this. A negative SumAmt moves the old
                                    // credit account to debit and makes the bank the credit
                                    // account; otherwise only the credit side becomes the bank.
                                    if (arrPDCDetails[i].SumAmt < 0)
                                    {
                                        arrPDCDetails[i].DebitAccount = arrPDCDetails[i].CreditAccount;
                                        arrPDCDetails[i].CreditAccount = m_iBankIdForReversePosting;
                                    }
                                    else
                                    {
                                        arrPDCDetails[i].DebitAccount = arrPDCDetails[i].DebitAccount;
                                        arrPDCDetails[i].CreditAccount = m_iBankIdForReversePosting;
                                    }
                                }
                            }

                        }
                        // Reads the cheque number property of the current row. First() throws when
                        // a row lacks a property named sChequeNo, and the catch turns that into a
                        // status message and a null result.
                        string strChequeNo = Convert.ToString(arrPDCDetails[i].Properties.Where(q => q.FieldName == "sChequeNo").First().Value);
                        // Groups the rows that share voucher number, voucher type and cheque
                        // number, including row i itself. The skip at the end of the loop assumes
                        // the group sits in consecutive rows starting at i.
                        arrSecondRecord = arrPDCDetails.Where(p => (p.VoucherNo == arrPDCDetails[i].VoucherNo && p.VoucherType == arrPDCDetails[i].VoucherType && Convert.ToString(p.Properties.Where(q => q.FieldName == "sChequeNo").First().Value) == strChequeNo)).ToArray();
                        string strTransactionId = string.Empty;
                        string strBodyid = string.Empty;
                        string strFATag = string.Empty;
                        string strAmount = string.Empty;
                        string strRemarks = string.Empty;
                        string strSundryAcnts = string.Empty;
                        decimal dDebitAmt = 0;
                        double dCreditAmt = 0;
                        double dSumAmt = 0;

                        // One merged row per group. Scalar fields come from the group's first row,
                        // and the loop below accumulates lists and totals.
                        PDCDetails objPDCDetails = new PDCDetails();
                        objPDCDetails.UpdatFA = arrPDCDetails[i].UpdatFA;
                        objPDCDetails.VoucherNo = arrPDCDetails[i].VoucherNo;
                        objPDCDetails.VoucherType = arrPDCDetails[i].VoucherType;
                        objPDCDetails.YearId = arrPDCDetails[i].YearId;
                        objPDCDetails.Select = arrPDCDetails[i].Select;
                        objPDCDetails.ReassignedVNo = arrPDCDetails[i].ReassignedVNo;
                        objPDCDetails.MDate = arrPDCDetails[i].MDate;
                        objPDCDetails.MaturityDate = arrPDCDetails[i].MaturityDate;
                        objPDCDetails.HeaderId = arrPDCDetails[i].HeaderId;
                        objPDCDetails.DebitAccount = arrPDCDetails[i].DebitAccount;
                        objPDCDetails.ConvertedVoucherType = arrPDCDetails[i].ConvertedVoucherType;
                        objPDCDetails.CrAccount = arrPDCDetails[i].CrAccount;
                        objPDCDetails.CreditAccount = arrPDCDetails[i].CreditAccount;
                        objPDCDetails.CustAcc = arrPDCDetails[i].CustAcc;
                        objPDCDetails.Properties = arrPDCDetails[i].Properties;
                        objPDCDetails.iNoOfDecimals = arrPDCDetails[i].iNoOfDecimals;
                        objPDCDetails.bIsNumericSeparator = arrPDCDetails[i].bIsNumericSeparator;

                        for (int j = 0; j < arrSecondRecord.Length; j++)
                        {
                            // The 0xFF00 mask keeps bits 8 to 15 of ConvertedVoucherType, so
                            // subtypes sharing those bits with PAYMENT are treated alike. Either
                            // way, a positive SumAmt contributes CreditAccount, and zero or
                            // negative contributes DebitAccount.
                            if ((arrSecondRecord[j].ConvertedVoucherType & 0xFF00) == (int)VTTYPE.PAYMENT)
                            {
                                if (Convert.ToDecimal(arrSecondRecord[j].SumAmt) > 0 && !m_bReversePosting)
                                {
                                    strSundryAcnts += arrSecondRecord[j].CreditAccount + ",";
                                }
                                else if (m_bReversePosting && Convert.ToDecimal(arrSecondRecord[j].SumAmt) > 0)
                                {
                                    strSundryAcnts += arrSecondRecord[j].CreditAccount + ",";
                                }
                                else
                                {
                                    strSundryAcnts += arrSecondRecord[j].DebitAccount + ",";
                                }
                            }
                            else if ((arrSecondRecord[j].ConvertedVoucherType & 0xFF00) == (int)VTTYPE.RECEIPT)
                            {
                                // Receipts contribute DebitAccount only when SumAmt is negative
                                // and reverse posting is off; otherwise they contribute
                                // CreditAccount. Rows of neither type add no account to the list.
                                if (Convert.ToDecimal(arrSecondRecord[j].SumAmt) < 0 && !m_bReversePosting)
                                {
                                    strSundryAcnts += arrSecondRecord[j].DebitAccount + ",";
                                }
                                else
                                {
                                    strSundryAcnts += arrSecondRecord[j].CreditAccount + ",";
                                }
                            }
                            // Per-group lists are built with a trailing comma that is trimmed
                            // after the loop. For example, ids 101 and 102 give "101,102,", which
                            // is stored as "101,102".
                            strTransactionId += arrSecondRecord[j].TransactionId + ",";
                            strBodyid += arrSecondRecord[j].BodyId + ",";
                            strFATag += arrSecondRecord[j].FATag + ",";
                            strAmount += arrSecondRecord[j].Amount + ",";
                            // Debit totals add up as decimal, while credit and signed sum totals
                            // add up as double.
                            dDebitAmt = dDebitAmt + Convert.ToDecimal(arrSecondRecord[j].DebitAmt);
                            dCreditAmt = dCreditAmt + Convert.ToDouble(arrSecondRecord[j].CreditAmt);
                            dSumAmt = dSumAmt + Convert.ToDouble(arrSecondRecord[j].SumAmt);


                            //To get the Narration of the voucher taking the first body Narration.
                            if (arrSecondRecord[j].Properties.Where(q => q.FieldName == "sRemarks").ToArray().Length > 0)
                            {
                                strRemarks += arrSecondRecord[j].Properties.Where(q => q.FieldName == "sRemarks").First().Value + ",";
                                objPDCDetails.Properties.Where(q => q.FieldName == "sRemarks").First().Value = strRemarks.Substring(0, strRemarks.Length - 1);
                            }
                            else if (arrSecondRecord[j].Properties.Where(q => q.FieldName == "Remarks").ToArray().Length > 0)
                            {
                                strRemarks += arrSecondRecord[j].Properties.Where(q => q.FieldName == "Remarks").First().Value + ",";
                                objPDCDetails.Properties.Where(q => q.FieldName == "Remarks").First().Value = strRemarks.Substring(0, strRemarks.Length - 1);
                            }

                            // Each extra group member advances i, so together with the for-loop
                            // increment the next pass starts after the group. For example, a group
                            // in rows 3, 4 and 5 ends with i = 5, and the next pass reads row 6.
                            if (j != 0)
                            {
                                i++;
                            }
                        }
                        object actualAmount;
                        // The displayed amount is the absolute signed total, formatted with the
                        // row's decimal count and separator flag. For example, a total of -1500.5
                        // is shown from 1500.5.
                        actualAmount = Math.Abs(dSumAmt);
                        actualAmount = RD.DataStructs.RDCommon.InsertComma(Convert.ToDouble(actualAmount), (int)objPDCDetails.iNoOfDecimals, (bool)objPDCDetails.bIsNumericSeparator);
                        objPDCDetails.CreditAmt = actualAmount.ToString();
                        objPDCDetails.DebitAmt = dDebitAmt;
                        // Each Substring drops the trailing comma. An empty list makes Substring
                        // throw, for example when no group member was a payment or a receipt; the
                        // catch then reports the error and returns null.
                        objPDCDetails.FATag = strFATag.Substring(0, strFATag.Length - 1);
                        objPDCDetails.TransactionId = strTransactionId.Substring(0, strTransactionId.Length - 1);
                        objPDCDetails.sCustAcc = strSundryAcnts.Substring(0, strSundryAcnts.Length - 1);
                        objPDCDetails.BodyId = strBodyid.Substring(0, strBodyid.Length - 1);
                        objPDCDetails.Amount = strAmount.Substring(0, strAmount.Length - 1);
                        m_lstPDCVoucherDtls.Add(objPDCDetails);
                    }
                }
                else
                {
                    // No rows and no error message: an informational message is shown and the page
                    // list is emptied.
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.StatusInformation, GlobalPref.GetResourceValueResx("msgNoPdc_PDC").ToString(), GlobalPref.GetResourceValueResx("msgNoPdc_PDC").ToString());
                    m_lstPDCVoucherDtls = new List<PDCDetails>();
                }
            }
            catch (Exception Ex)
            {
                // Any failure is shown on the status bar, and callers receive null rather than a
                // partial array.
                SetValidationMessage(true, Ex.Message);
                return null;
            }
            return arrPDCDetails;
        }

        /// <summary>
        /// handles page changed event
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event</param>
        private void pnPages_PageChanged(object sender, FPageNavigation.PageChangedEventArgs e)
        {
            try
            {
                // The navigator's CurrentPage is zero-based, while page numbers sent to the server
                // start at 1; for example, CurrentPage 2 requests page 3.
                m_iPageNo = Convert.ToInt32(e.CurrentPage + 1);
                m_iCurrentPage = m_iPageNo;
                LoadDetils();
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {

            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        private void btnUnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {

            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        private void btnChangeVoucherNumbers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string[] arrReassignedVNo = null;
                // Renumbering applies to selected rows only, so with none selected the user is
                // told and nothing changes.
                if (records.Where(p => p.Select == true).Count() == 0)
                {
                    SetValidationMessage(true, "Please select record to change voucher number");
                }
                else
                {
                    //Loop through for changing the voucher numbers.
                    foreach (PDCDetails objPDCDtls in records.Where(p => p.Select == true))
                    {
                        // Collects the reassigned numbers of other rows of the same voucher type
                        // but a different voucher number. It is rebuilt for each selected row, so
                        // numbers changed earlier in this loop are included.
                        arrReassignedVNo = records.Where(p => (p.VoucherType == objPDCDtls.VoucherType && p.ReassignedVNo != null && p.VoucherNo != objPDCDtls.VoucherNo)).Select(p => p.ReassignedVNo).ToArray();
                        // On a collision the number is replaced by FConvert.GetNextNo's result,
                        // and i is set to -1 so the scan restarts at 0. The loop ends only once
                        // the number differs from every collected one.
                        for (int i = 0; i <= arrReassignedVNo.Length - 1; i++)
                        {
                            if (objPDCDtls.ReassignedVNo == arrReassignedVNo[i])
                            {
                                string strReassignedVNo;
                                strReassignedVNo = FConvert.GetNextNo(objPDCDtls.ReassignedVNo);
                                objPDCDtls.ReassignedVNo = strReassignedVNo;
                                i = -1;
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Method to get voucher fields By voucher type
        /// </summary>
        /// <param name="iVoucherType">Voucher type</param>
        /// <returns>Array of voucher fields</returns>
        private VWVoucherFields[] GetVoucherFieldsByVoucherType(int iVoucherType)
        {
            // Returns null after posting a status error when the request or the cast fails.
            VWVoucherFields[] arrVWVoucherFields = null;
            try
            {
                arrVWVoucherFields = (VWVoucherFields[])Connection.CallServeRequest(ServiceType.Transactions, TransMethods.GetVoucherFields, iVoucherType).ReturnData;
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
            return arrVWVoucherFields;
        }

        /// <summary>
        /// Method to get voucher header by id
        /// </summary>
        /// <param name="iVoucherType">Voucher type</param>
        /// <param name="iHeaderId">Header id</param>
        /// <returns>returns voucher</returns>
        private Transaction GetPDCLoadVoucherById(int iVoucherType, int iHeaderId, int iOpeningBalYearId)
        {
            Transaction objTransaction = null;
            try
            {
                int iCompId = Convert.ToInt32(GlobalPref.CompId);
                // When an opening-balance year is given, the company id is lowered by the gap
                // between the current year id and that year. For example, company 50, current year
                // 5 and opening year 3 give 48.
                if (iOpeningBalYearId > -1)
                {
                    //if the voucher contain any Opening Balance
                    iCompId -= FConvert.GetYearId(Convert.ToInt32(GlobalPref.CompId)) - iOpeningBalYearId;
                }
                Output objOutput = Connection.CallServeRequest(ServiceType.Transactions, TransMethods.LoadTransactionVoucher, iVoucherType, Convert.ToInt64(iHeaderId), LoadTransactionBy.HeaderId, iCompId, GlobalPref.LogId);
                // Any non-null message is shown as an error, but the returned data is still cast
                // and returned.
                if (objOutput.Message != null)
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.StatusError, objOutput.Message, objOutput.Message);
                }
                objTransaction = (Transaction)objOutput.ReturnData;
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
            return objTransaction;
        }

        /// <summary>
        /// method to save to Finanacial 
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Routed Event</param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Output objOut = null;

                //For saving records when no records are selected.
                List<PDCDetails> selectedRcrds = new List<PDCDetails>();
                // At least one row must be selected before anything is split or sent.
                if (records.Where(p => p.Select == true).Count() == 0)
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgSelectOnerow_PDC").ToString());
                    return;
                }

                // Selected rows maturing after the post-on date. They are not sent and are only
                // listed to the user after the save.
                PDCDetails[] arrPDCDetails = records.Where(p => (p.Select == true && p.MaturityDate > m_iPostOnDate)).Select(p =>
                    new PDCDetails()
                    {

                        Select = p.Select,
                        BodyId = p.BodyId,
                        ConvertedVoucherType = p.ConvertedVoucherType,
                        CrAccount = p.CrAccount,
                        CreditAccount = p.CreditAccount,
                        DebitAccount = p.DebitAccount,
                        DebitAmt = p.DebitAmt,
                        CreditAmt = p.CreditAmt,
                        TransactionId = p.TransactionId,
                        VoucherNo = p.VoucherNo,
                        ExtraColumns = p.ExtraColumns,
                        FATag = p.FATag,
                        HeaderId = p.HeaderId,
                        ReassignedVNo = p.ReassignedVNo,
                        UpdatFA = p.UpdatFA,
                        VoucherType = p.VoucherType,
                        MDate = p.MDate,
                        YearId = p.YearId,
                        CustAcc = p.CustAcc,
                        MaturityDate = p.MaturityDate,
                        Amount = p.Amount,
                        Properties = p.Properties,
                        sCustAcc = p.sCustAcc
                    }).ToArray();

                // Despite its name, this holds the selected rows maturing on or before the post-on
                // date, and these are the rows sent for conversion.
                PDCDetails[] arrPDCDetailsWrongDate = records.Where(p => (p.Select == true && p.MaturityDate <= m_iPostOnDate)).Select(p =>
                    new PDCDetails()
                    {

                        Select = p.Select,
                        BodyId = p.BodyId,
                        ConvertedVoucherType = p.ConvertedVoucherType,
                        CrAccount = p.CrAccount,
                        CreditAccount = p.CreditAccount,
                        DebitAccount = p.DebitAccount,
                        DebitAmt = p.DebitAmt,
                        CreditAmt = p.CreditAmt,
                        TransactionId = p.TransactionId,
                        VoucherNo = p.VoucherNo,
                        ExtraColumns = p.ExtraColumns,
                        FATag = p.FATag,
                        HeaderId = p.HeaderId,
                        ReassignedVNo = p.ReassignedVNo,
                        UpdatFA = p.UpdatFA,
                        VoucherType = p.VoucherType,
                        MDate = p.MDate,
                        YearId = p.YearId,
                        CustAcc = p.CustAcc,
                        MaturityDate = p.MaturityDate,
                        Amount = p.Amount,
                        Properties = p.Properties,
                        sCustAcc = p.sCustAcc
                    }).ToArray();

                // The ordering is by string, so "10" comes before "9".
                arrPDCDetailsWrongDate = arrPDCDetailsWrongDate.OrderBy(p => p.ReassignedVNo).ToArray();


                // When no selected row is eligible, the user gets a message and the method returns
                // before any server call.
                if (arrPDCDetailsWrongDate.Length == 0)
                {
                    if (arrPDCDetails.Count() == 0)
                    {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgSelectOnerow_PDC").ToString());
                        return;
                    }
                    else if (arrPDCDetails.Count() > 0)
                    {
                        SetValidationMessage(true, "Maturity date is greater than Post on date for selected vouchers");
                        return;
                    }
                }

                //GetPDC_Detail_for_saveing
                PDCParameterDetails objParam = new PDCParameterDetails();
                objParam.IsPostOnDateChecked = m_bIsPostOnDateChecked;
                objParam.LanguageId = GlobalPref.LanguageId;
                objParam.PostOnDate = m_iPostOnDate;
                objParam.ReversePosting = m_bReversePosting;
                objParam.UserId = GlobalPref.UserId;
                objParam.LogId = GlobalPref.LogId;
                // Sends the eligible rows with the conversion settings and the posting options in
                // one request.
                objOut = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.SaveImportingPDCVouchers, arrPDCDetailsWrongDate, m_arrobjPdcDet, objParam);


                // Status 1 is reported with the full-success message and 2 with the
                // partial-conversion message. Both remove the converted rows from the page list by
                // TransactionId, then reload, or only rebuild the grid when nothing is left.
                if (System.Convert.ToInt32(objOut.Status) == 1 || System.Convert.ToInt32(objOut.Status) == 2)
                {
                    List<PDCDetails> lstSuccessPDC = (List<PDCDetails>)objOut.ReturnData;
                    SetValidationMessage(false, (System.Convert.ToInt32(objOut.Status) == 1) ? GlobalPref.GetResourceValueResx("msgSuccessConversion_PDC").ToString() : GlobalPref.GetResourceValueResx("msgPartialConversion_PDC").ToString());
                    foreach (PDCDetails objPDCDtls in lstSuccessPDC)
                    {
                        m_lstPDCVoucherDtls = m_lstPDCVoucherDtls.Where(p => p.TransactionId != objPDCDtls.TransactionId).ToList();
                    }
                    //Check to see if records exits; if not no need to reload the vouchers
                    if (m_lstPDCVoucherDtls.Count > 0)
                    {
                        //filter and load the PDC Vouchers
                        btnFilter_Click(sender, e);
                    }
                    else
                    {
                        //clears the datagrid
                        CreateGridColumns();
                    }
                }
                else if (System.Convert.ToInt32(objOut.Status) == -1)
                {
                    // Status -1 returns after the error, so the later maturity-date notice is not
                    // shown. Other status values fall through to it.
                    if (objOut.Message != string.Empty)
                    {
                        SetValidationMessage(true, objOut.Message);
                        return;
                    }
                    else
                    {
                        SetValidationMessage(true, "Error while converting.");
                        return;
                    }
                }
                // After a save, lists the selected vouchers that were held back because their
                // maturity date is after the post-on date.
                if (arrPDCDetails.Count() > 0)
                {
                    if (arrPDCDetails.Count() == 1)
                    {
                        MessageBox.Show("Maturity date is greater than Post on date for voucher : " + string.Join(",", arrPDCDetails.Select(p => p.VoucherNo)));
                    }
                    else
                    {
                        MessageBox.Show("Maturity date is greater than Post on date for vouchers : " + string.Join(",", arrPDCDetails.Select(p => p.VoucherNo)));
                    }
                }
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        /// <summary>
        /// Closing Function
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Routed event</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The control must sit directly in an FMDITabItem inside an FMDITab. Otherwise the
                // cast throws, and the catch shows the error instead of closing.
                FMDITabItem tabItemToRemove = (FMDITabItem)this.Parent;
                ((FMDITab)((FMDITabItem)this.Parent).Parent).RemoveTabItem(tabItemToRemove);
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        /// <summary>
        /// Double Click event
        /// </summary>
        /// <param name="Sndr">sender object</param>
        /// <param name="e">Doubleclick event</param>
        private void grdPdcVoucherDetails_DoubleClick(object Sndr, FControls.FGrid.DoubleClickEventArgs e)
        {
        }

        /// <summary>
        /// method to set the bindings
        /// </summary>
        private void SetData()
        {
            try
            {
                // A null page list is bound as an empty collection, so the grid never receives a
                // null source.
                records = new ObservableCollection<PDCDetails>(m_lstPDCVoucherDtls == null ? new List<PDCDetails>() : m_lstPDCVoucherDtls);
                if (this.grdTest.Columns != null)
                {
                    grdTest.Columns.Clear();
                    // The first column is the selection checkbox taken from grdMain's resources.
                    // The rows below it are the fixed default layout used before any customization
                    // applies.
                    grdTest.Columns.Add(new DataGridTemplateColumn() { CellTemplate = (grdMain.FindResource("grdCellTemplate") as DataTemplate), HeaderStyle = (grdMain.FindResource("grdHader") as Style), Width = 45 });
                    grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("header_PDCNum_PDC").ToString(), Binding = new Binding("VoucherNo"), Width = new DataGridLength(1, DataGridLengthUnitType.Star), IsReadOnly = true });
                    grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("header_MaturityDate_PDC").ToString(), Binding = new Binding("MDate"), Width = new DataGridLength(1, DataGridLengthUnitType.Star), IsReadOnly = true });
                    // CreditAccount is kept as a collapsed column, while CrAccount is shown under
                    // the same name header.
                    grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("header_Name_PDC").ToString(), Binding = new Binding("CreditAccount"), Width = new DataGridLength(1, DataGridLengthUnitType.Star), Visibility = Visibility.Collapsed, IsReadOnly = true });
                    grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("header_Name_PDC").ToString(), Binding = new Binding("CrAccount"), Width = new DataGridLength(1, DataGridLengthUnitType.Star), IsReadOnly = true });
                    grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("PDCGrid_CustAcc").ToString(), Binding = new Binding("CustAcc"), Width = new DataGridLength(1, DataGridLengthUnitType.Star), IsReadOnly = true });

                    grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("header_Amount_PDC").ToString(), CellStyle = ((Style)grdMain.FindResource("CellRightAlign")), Binding = new Binding("CreditAmt"), Width = new DataGridLength(1, DataGridLengthUnitType.Star), IsReadOnly = true });
                    grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("header_ReassignedVNo_PDC").ToString(), Binding = new Binding("ReassignedVNo"), Width = new DataGridLength(1, DataGridLengthUnitType.Star), IsReadOnly = true });
                    // Bound but collapsed, so these values stay on the grid rows without being
                    // visible.
                    grdTest.Columns.Add(new DataGridTextColumn { Binding = new Binding("DebitAmt"), Visibility = Visibility.Collapsed });
                    grdTest.Columns.Add(new DataGridTextColumn { Binding = new Binding("DebitAccount"), Visibility = Visibility.Collapsed });
                    grdTest.Columns.Add(new DataGridTextColumn { Binding = new Binding("FATag"), Visibility = Visibility.Collapsed });
                    grdTest.Columns.Add(new DataGridTextColumn { Binding = new Binding("TransactionId"), Visibility = Visibility.Collapsed });
                    grdTest.Columns.Add(new DataGridTextColumn { Binding = new Binding("UpdatFA"), Visibility = Visibility.Collapsed });
                    grdTest.Columns.Add(new DataGridTextColumn { Binding = new Binding("BodyId"), Visibility = Visibility.Collapsed });
                }
                if (this.m_lstPDCVoucherDtls != null)
                {
                    if (records != null && records.Count > 0 && records.First().Properties != null)
                    {
                        // Adds one extra column per entry of the first record's Properties, bound
                        // by position. Every record must therefore list its properties in the same
                        // order.
                        var headList = records.First().Properties.Select((x, i) => new { Name = x.Name, Index = i }).ToArray();
                        foreach (var e in headList)
                        {
                            Binding b = new Binding(string.Format("Properties[{0}].Value", e.Index));
                            grdTest.Columns.Add(new DataGridTextColumn { Header = e.Name, Binding = b, Width = new DataGridLength(1, DataGridLengthUnitType.Star), IsReadOnly = true });
                        }
                    }
                    grdTest.ItemsSource = records;
                }
                // m_iPageNo holds the page count returned by the last load, or 1 before any load.
                pnPages.TotalPage = Convert.ToUInt32(m_iPageNo);
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        /// <summary>
        /// Method to fill Header details
        /// </summary>
        /// <param name="iVoucherType">Voucher type</param>
        /// <param name="iDate">Current date</param>
        /// <param name="strReassignedVNo">RENumbered Voucher Number</param>
        /// <returns>Returns Header Details</returns>
        private TransHeader FillHeaderDetails(int iVoucherType, int iDate, string strReassignedVNo)
        {
            // Builds a header with UpdateFA set, the given document number, type and date, and the
            // current user as EnteredBy.
            TransHeader objHeader = new TransHeader();
            VoucherFlags objVoucherFlags = new VoucherFlags();
            objVoucherFlags.UpdateFA = true;
            objHeader.Flags = objVoucherFlags;
            objHeader.DocNo = strReassignedVNo;
            objHeader.VoucherType = iVoucherType;
            objHeader.Date = iDate;
            objHeader.EnteredBy = GlobalPref.UserId;
            return objHeader;
        }

        /// <summary>
        /// Method to fill Body Details
        /// </summary>
        /// <param name="iDebitAcc">Debit Account</param>
        /// <param name="iCreditAcc">Credit Account</param>
        /// <param name="mDebitAmt">Debit Amount</param>
        /// <param name="mCreditAmt">Credit Amount</param>
        /// <param name="iFATag">Fa Tag</param>
        /// <returns>Returns Body Details</returns>
        private TransBody FillBodyDetails(int iDebitAcc, int iCreditAcc, decimal mDebitAmt, decimal mCreditAmt, int iFATag, bool bReceipts = true)
        {
            // Amounts holds [debit, credit], Code takes the debit account and Book the credit
            // account. OrigAmount is the debit amount, negated when bReceipts is false; for
            // example, 250 becomes -250. DueDate is today in the configured calendar.
            decimal[] arrAmounts = new decimal[2];
            TransBody objTransBody = new TransBody();
            objTransBody.Code = iDebitAcc;//Sundry-Creditors
            arrAmounts[0] = mDebitAmt;
            objTransBody.Book = iCreditAcc;//Cash Account
            arrAmounts[1] = mCreditAmt;
            objTransBody.OriginalAmounts = new[] { mDebitAmt, mCreditAmt };
            objTransBody.Amounts = arrAmounts;
            objTransBody.FATag = iFATag;
            if (bReceipts)
                objTransBody.OrigAmount = mDebitAmt;//Original Amount;
            else
                objTransBody.OrigAmount = -mDebitAmt;
            objTransBody.DueDate = (int)(new global::Focus.Common.DataStructs.Date()).GetToday(GlobalPref.CalenderType);
            return objTransBody;
        }

        /// <summary>
        /// Method to fill Body Details
        /// </summary>
        /// <param name="iDebitAcc">Debit Account</param>
        /// <param name="iCreditAcc">Credit Account</param>
        /// <param name="mDebitAmt">Debit Amount</param>
        /// <param name="mCreditAmt">Credit Amount</param>
        /// <param name="iFATag">Fa Tag</param>
        /// <returns>Returns Body Details</returns>
        private TransBody FillBodyDetails(int iDebitAcc, int iCreditAcc, decimal mDebitAmt, decimal mCreditAmt, int iFATag, decimal mOriginalAmt)
        {
            // Same layout as the other overload, except that the original amount is passed in
            // explicitly and no DueDate is set.
            decimal[] arrAmounts = new decimal[2];
            TransBody objTransBody = new TransBody();
            objTransBody.OrigAmount = mOriginalAmt;
            objTransBody.OriginalAmounts = new[] { mDebitAmt, mCreditAmt };
            objTransBody.Code = iDebitAcc;//Sundry-Creditors
            arrAmounts[0] = mDebitAmt;
            objTransBody.Book = iCreditAcc;//Cash Account
            arrAmounts[1] = mCreditAmt;
            objTransBody.Amounts = arrAmounts;
            objTransBody.FATag = iFATag;
            return objTransBody;
        }


        /// <summary>
        /// Method to populate the filter grid
        /// </summary>
        private void FormFilterGrid()
        {
            try
            {
                // Four filter fields fill slots 0 to 3, with ids 4, 1, 2 and 3. Id 4 is the date
                // field that the initial query refers to.
                FControls.FilterClass.DynamicFilterFields[] objFieldArray = new FControls.FilterClass.DynamicFilterFields[4];
                FControls.FilterClass.DynamicFilterFields objFilterFields = new FControls.FilterClass.DynamicFilterFields();
                objFilterFields = new FControls.FilterClass.DynamicFilterFields();
                objFilterFields.FieldHeader = "Start Date";
                objFilterFields.IsDefault = true;
                objFilterFields.Id = 4;
                objFilterFields.FieldName = "iDueDate";
                // The start date shows the as-on date and restores to it as its default.
                objFilterFields.Value = Convert.ToString(m_iAsOnDate);
                objFilterFields.ControlType = FControls.FilterClass.FilterControlType.DatePicker;
                objFilterFields.DatePickerSettings = new FControls.FilterClass.DatePickerDet();
                objFilterFields.DatePickerSettings.ShowCheckBox = true;
                objFilterFields.MasterDataType = MasterDataType.BigInt;
                objFilterFields.DefaultValue = Convert.ToString(m_iAsOnDate);
                objFieldArray[0] = objFilterFields;
                objFilterFields = new FControls.FilterClass.DynamicFilterFields();
                objFilterFields.Id = 1;
                objFilterFields.FieldHeader = "Cheque Number";
                objFilterFields.IsDefault = true;
                objFilterFields.FieldName = "sChequeNo";
                objFilterFields.ControlType = FControls.FilterClass.FilterControlType.TextBox;
                objFilterFields.TextboxSettings = new FControls.FilterClass.TextBoxDet();
                objFilterFields.TextboxSettings.IsFTextBox = false;
                objFilterFields.TextboxSettings.IsMandatory = false;
                objFieldArray[1] = objFilterFields;
                objFilterFields = new FControls.FilterClass.DynamicFilterFields();
                objFilterFields.Id = 2;
                objFilterFields.FieldHeader = "Customer";
                objFilterFields.IsDefault = true;
                objFilterFields.FieldName = "iCode";
                objFilterFields.ControlType = FControls.FilterClass.FilterControlType.OptionControl;
                objFilterFields.OptionControlSettings = new FControls.FilterClass.OptionControlDet();
                objFilterFields.OptionControlSettings.MasterTypeId = 1;
                // The customer and bank pickers pass their account-type filter strings as-is to
                // the option control, which lists accounts by sName and returns iMasterId.
                objFilterFields.OptionControlSettings.Filter = "iAccountType in (5,6,7)";
                objFilterFields.OptionControlSettings.DisplayColumn = "sName";
                objFilterFields.OptionControlSettings.PrimaryColumn = "iMasterId";
                objFilterFields.OptionControlSettings.OptionType = global::Focus.Common.DataStructs.OptionControlType.Prefix;
                objFieldArray[2] = objFilterFields;
                objFilterFields = new FControls.FilterClass.DynamicFilterFields();
                objFilterFields.Id = 3;
                objFilterFields.FieldHeader = "Bank";
                objFilterFields.IsDefault = true;
                objFilterFields.FieldName = "iBookNo";
                objFilterFields.ControlType = FControls.FilterClass.FilterControlType.OptionControl;
                objFilterFields.OptionControlSettings = new FControls.FilterClass.OptionControlDet();
                objFilterFields.OptionControlSettings.MasterTypeId = 1;
                objFilterFields.OptionControlSettings.Filter = "iAccountType in (1,2)";
                objFilterFields.OptionControlSettings.DisplayColumn = "sName";
                objFilterFields.OptionControlSettings.PrimaryColumn = "iMasterId";
                objFilterFields.OptionControlSettings.OptionType = global::Focus.Common.DataStructs.OptionControlType.Prefix;
                objFieldArray[3] = objFilterFields;
                strAdvFilter.FilterDataSource = objFieldArray;

                // Prefills one condition on iDueDate against the as-on date, so the first
                // LoadDetils already filters by date without user input.
                AdvanceFilterQuery[] adq = new AdvanceFilterQuery[] { new AdvanceFilterQuery() { CompareValue = Convert.ToString(m_iAsOnDate), CompareWith = 0, Conjunction = 0, FieldId = 4, FieldName = "iDueDate", FilterId = 0, Operator = 4, iValueType = MasterDataType.Long, Name = "iDueDate", QueryId = 0, iValue = 0 } };
                strAdvFilter.AdvanceFilterQuery = adq;
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        /// <summary>
        /// method to filter data
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Click Event</param>
        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //m_iTotalRows is declared to decide the total number of rows displayed in the grid on a certain page.
                //By dividing the actual height of the border with the height of a row, we can get how many rows we can place in the border
                //And finally reduce 3 rows to make space for the grid header and page navigation
                m_iTotalRows = Convert.ToInt32(btdPDCVouchers.ActualHeight / 20) - 3;

                //when refreshing page should set the first page as current page
                grdMain.Children.Remove(pnPages);
                // A fresh navigator replaces the old one. The handler is attached only to the new
                // instance, so the removed one can no longer trigger loads.
                pnPages = new FPageNavigation();
                pnPages.CurrentPage = 0;
                m_iPageNo = 1;
                m_iCurrentPage = m_iPageNo;
                pnPages.TotalPage = 0;

                //Setting the page navigation
                Grid.SetRow(pnPages, 4);
                grdMain.Children.Add(pnPages);
                this.pnPages.PageChanged += new FPageNavigation.PageChangedEventHandler(this.pnPages_PageChanged);

                // Loads page 1, because m_iPageNo was reset just above.
                LoadDetils();
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        /// <summary>
        /// Loads the grid with filtered data
        /// </summary>
        private void LoadDetils()
        {
            try
            {
                // Turns the advanced filter's conditions into a filter string for the server.
                string strFilterValues = FConvert.GetFilterString(strAdvFilter.AdvanceFilterQuery);
                if (strFilterValues.Contains("WHERE"))
                {
                    // For example, "WHERE a=1 OR b=2" becomes "WHERE ( a=1 OR b=2 ) ", so any
                    // paging condition added after it binds to the whole filter.
                    strFilterValues = strFilterValues.Replace("WHERE", "WHERE (");//Added here because the pagination is between so or becomes problem
                    strFilterValues += " ) ";
                }
                PDCParameterDetails objParam = new PDCParameterDetails();
                objParam.bChkVNo = this.m_bChkVNo;
                objParam.UserId = GlobalPref.UserId;
                objParam.LanguageId = GlobalPref.LanguageId;
                objParam.iBankIdForReversePosting = m_iBankIdForReversePosting;
                objParam.ReversePosting = m_bReversePosting;
                // Element 0 carries the full customization list, including hidden fields, to the
                // server.
                m_arrobjPdcDet[0].PDCGridCustomization = m_arrAllFields;
                // Unlike LoadPDCDetails, this request passes a parameter object with the check
                // flag, user, language and reverse-posting settings instead of a field list.
                Output objOut = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.GetPDCVoucherDetails, m_iAsOnDate, m_bIsPostOnDateChecked, m_iPostOnDate, m_arrobjPdcDet, strFilterValues, m_iPageNo, m_iTotalRows, objParam);

                if (objOut.ReturnData != null)
                {
                    m_lstPDCVoucherDtls = (objOut.ReturnData as PDCDetails[]).ToList();
                }

                // The Status value replaces m_iPageNo and becomes the navigator's total page count
                // when the grid is rebuilt.
                if (objOut.Status != null)
                    m_iPageNo = Convert.ToInt32(objOut.Status);


                // An error message is shown, but the grid is still rebuilt from whatever list is
                // current.
                if (objOut.Message != string.Empty)
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.StatusError, objOut.Message, objOut.Message);
                }

                CreateGridColumns();
            }

            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        /// <summary>
        /// Method to customize the grid
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Click Event</param>
        private void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ordering by Exist, descending, lists visible fields first while keeping their
                // relative order, so the dialog opens with the current columns on top.
                m_arrAllFields = m_arrAllFields.OrderByDescending(p => p.Exist).ToArray();
                wndPDCGridCustomization objGrdCust = new wndPDCGridCustomization(m_arrAllFields);
                objGrdCust.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                objGrdCust.ShowDialog();
                // Only a saved dialog triggers the refetch, the rebuild and a reload of the page
                // the user was on.
                if (objGrdCust.DialogResultSave)
                {
                    if (SaveGridCustomization(objGrdCust.GridCustomizationProp))
                    {
                        GetCustomizationFields();
                        CreateGridColumns();
                        m_iPageNo = m_iCurrentPage;
                        LoadDetils();
                    }
                }
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        /// <summary>
        /// Method to alert a status message based on the value
        /// </summary>
        /// <param name="bIsError">Flag to display error or any other info</param>
        /// <param name="strMsg">The message next to the status itemm</param>
        private void SetValidationMessage(bool bIsError, string strMsg)
        {
            string strMessage = string.Empty;
            // Errors use the error icon and everything else the success icon, with the same text
            // used for both message arguments.
            if (bIsError)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.StatusError, strMsg, strMsg);
                return;
            }
            GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.StatusSuccess, strMsg, strMsg);
            return;
        }

        private void chkHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reloads with whatever m_iPageNo currently holds.
                LoadDetils();
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        /// <summary>
        /// Header Checkbox Click Event
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Routed Event</param>
        private void chkHaeder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A checked header selects every grid item and an unchecked one clears them. An
                // indeterminate header, with IsChecked null, converts to false.
                if (Convert.ToBoolean((sender as CheckBox).IsChecked))
                {
                    grdTest.Items.OfType<PDCDetails>().ToList().ForEach(p => p.Select = true);
                }
                else
                {
                    grdTest.Items.OfType<PDCDetails>().ToList().ForEach(p => p.Select = false);
                }
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        /// <summary>
        /// Row Checkbox Click Event
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Routed Event</param>
        private void theCheckbox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unchecking any row also unchecks the header box, the first CheckBox found under
                // grdMain. If none is found, the null reference is caught and reported.
                if (!Convert.ToBoolean((sender as CheckBox).IsChecked))
                {
                    if (records.Where(p => p.Select == false).Count() >= 1)
                    {
                        FindVisualChild<CheckBox>(grdMain).IsChecked = false;
                    }
                }
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        /// <summary>
        /// Finds a child object in a container.
        /// </summary>
        /// <typeparam name="childItem">Type of child item</typeparam>
        /// <param name="obj">dependency object</param>
        /// <returns>new child</returns>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            // Search immediate children
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                // Depth-first, in visual order: a matching child is returned before its
                // descendants or later siblings are searched.
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                // start look for element where 
                // all recursive calls will walk the tree of descendants of 
                // a given object
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            // not found
            return null;
        }

        private void GetCustomizationFields()
        {
            // There is no try block here, so a failed request or cast propagates to the caller.
            GetGridCustomizationFields objGetFields = new GetGridCustomizationFields();
            Output objOutPut = new Output();
            objGetFields.iScreenTypeId = (int)m_objScreenTypeId;
            objOutPut = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.GetPDCGridCustomizationFields, objGetFields, GlobalPref.LanguageId);
            m_arrAllFields = (PDCGridCustomization[])(objOutPut.ReturnData);
        }

        private bool SaveGridCustomization(PDCGridCustomization[] arrGridCustomization)
        {
            SavePDCGridCustomization objSavePDCGridCustomization = new SavePDCGridCustomization();
            try
            {
                objSavePDCGridCustomization.iScreenTypeId = (int)m_objScreenTypeId;
                objSavePDCGridCustomization.GridCustomization = arrGridCustomization;
                Output objOutPut = new Output();
                objOutPut = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.SavePDCGridCustomization, objSavePDCGridCustomization);
                string str = string.Empty;
                // A non-empty string in ReturnData is treated as the server's error message,
                // shown, and returned as failure.
                str = Convert.ToString(objOutPut.ReturnData);
                if (str != null)
                {
                    if (str.Trim().Length > 0)
                    {
                        SetValidationMessage(true, str);
                        return false;
                    }
                }
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
                return false;
            }
            return true;
        }

        private void SaveDefaultGridCustomization()
        {
            if (m_arrAllFields == null)
                return;

            // When no field is visible, the customization dialog is created with the default flag
            // but not shown. Its proposed layout is saved and re-read, so the grid has columns on
            // first use.
            if (m_arrAllFields.Where(p => p.Exist == true).ToArray().Length == 0)
            {
                wndPDCGridCustomization objGrdCust = new wndPDCGridCustomization(m_arrAllFields, true);
                if (SaveGridCustomization(objGrdCust.GridCustomizationProp))
                    GetCustomizationFields();
            }
        }

        private void CreateGridColumns()
        {
            string strFiledName = "";
            // Only visible fields are used, in their stored order, and records is rebuilt from the
            // page list, discarding edits made by btnApply_Click.
            PDCGridCustomization[] arrGridCustomization = m_arrAllFields.Where(p => p.Exist == true).ToArray();
            records = new ObservableCollection<PDCDetails>(m_lstPDCVoucherDtls == null ? new List<PDCDetails>() : m_lstPDCVoucherDtls);

            if (arrGridCustomization != null)
            {
                grdTest.Columns.Clear();
                grdTest.Columns.Add(new DataGridTemplateColumn() { CellTemplate = (grdMain.FindResource("grdCellTemplate") as DataTemplate), HeaderStyle = (grdMain.FindResource("grdHader") as Style), Width = 45 });
                // Maps each visible field name to its bound column. Names not listed in the switch
                // add no column.
                for (int i = 0; i < arrGridCustomization.Length; i++)
                {
                    if (arrGridCustomization[i].Exist)
                    {
                        strFiledName = arrGridCustomization[i].sFieldName;
                        switch (strFiledName)
                        {
                            case "sVoucherNo":
                                // A width of 0 means a star-sized column; any other value is taken
                                // as a fixed width converted to DataGridLength. For example, 150
                                // gives a 150-unit column, never narrower than MinWidth 120.
                                grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("header_PDCNum_PDC").ToString(), Binding = new Binding("VoucherNo"), Width = (arrGridCustomization[i].iWidth == 0) ? new DataGridLength(1, DataGridLengthUnitType.Star) : arrGridCustomization[i].iWidth, MinWidth = 120, IsReadOnly = true });
                                break;
                            case "iDueDate":
                                grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("header_MaturityDate_PDC").ToString(), Binding = new Binding("MDate"), Width = (arrGridCustomization[i].iWidth == 0) ? new DataGridLength(1, DataGridLengthUnitType.Star) : arrGridCustomization[i].iWidth, MinWidth = 120, IsReadOnly = true });
                                break;
                            case "CreditAccount":
                                // Kept collapsed even when customized visible. The name is shown
                                // through the CrAccount column.
                                grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("header_Name_PDC").ToString(), Binding = new Binding("CreditAccount"), Width = (arrGridCustomization[i].iWidth == 0) ? new DataGridLength(1, DataGridLengthUnitType.Star) : arrGridCustomization[i].iWidth, Visibility = Visibility.Collapsed, IsReadOnly = true });
                                break;
                            case "CrAccount":
                                grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("header_Name_PDC").ToString(), Binding = new Binding("CrAccount"), Width = (arrGridCustomization[i].iWidth == 0) ? new DataGridLength(1, DataGridLengthUnitType.Star) : arrGridCustomization[i].iWidth, MinWidth = 120, IsReadOnly = true });
                                break;
                            case "CustomerAccount":
                                grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("PDCGrid_CustAcc").ToString(), Binding = new Binding("CustAcc"), Width = (arrGridCustomization[i].iWidth == 0) ? new DataGridLength(1, DataGridLengthUnitType.Star) : arrGridCustomization[i].iWidth, IsReadOnly = true });
                                break;
                            case "CreditAmt":
                                grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("header_Amount_PDC").ToString(), CellStyle = ((Style)grdMain.FindResource("CellRightAlign")), Binding = new Binding("CreditAmt"), Width = (arrGridCustomization[i].iWidth == 0) ? new DataGridLength(1, DataGridLengthUnitType.Star) : arrGridCustomization[i].iWidth, MinWidth = 120, IsReadOnly = true });
                                break;
                            case "ReassignedVNo":
                                grdTest.Columns.Add(new DataGridTextColumn { Header = GlobalPref.GetResourceValueResx("header_ReassignedVNo_PDC").ToString(), Binding = new Binding("ReassignedVNo"), Width = (arrGridCustomization[i].iWidth == 0) ? new DataGridLength(1, DataGridLengthUnitType.Star) : arrGridCustomization[i].iWidth, MinWidth = 120, IsReadOnly = true });
                                break;
                            case "iFaTag":
                                grdTest.Columns.Add(new DataGridTextColumn { Binding = new Binding("FATag"), Visibility = Visibility.Collapsed });
                                break;
                            case "iTransactionId":
                                grdTest.Columns.Add(new DataGridTextColumn { Binding = new Binding("TransactionId"), Visibility = Visibility.Collapsed });
                                break;
                            case "UpdateFA":
                                grdTest.Columns.Add(new DataGridTextColumn { Binding = new Binding("UpdatFA"), Visibility = Visibility.Collapsed });
                                break;
                            case "iBodyId":
                                grdTest.Columns.Add(new DataGridTextColumn { Binding = new Binding("BodyId"), Visibility = Visibility.Collapsed });
                                break;
                            case "DebitAmt":
                                grdTest.Columns.Add(new DataGridTextColumn { Binding = new Binding("DebitAmt"), Visibility = Visibility.Collapsed });
                                break;
                            case "DebitAccount":
                                grdTest.Columns.Add(new DataGridTextColumn { Binding = new Binding("DebitAccount"), Visibility = Visibility.Collapsed });
                                break;
                            case "iChequeDiscountTransId":
                                grdTest.Columns.Add(new DataGridTextColumn { Binding = new Binding("iChequeDiscountTransId"), Visibility = Visibility.Collapsed });
                                break;
                            default:
                                break;
                        }
                    }
                }
                if (this.m_lstPDCVoucherDtls != null)
                {
                    if (records != null && records.Count > 0 && records.First().Properties != null)
                    {
                        // Property columns are appended after the customized ones and bound by
                        // position in the first record's Properties.
                        var headList = records.First().Properties.Select((x, i) => new { Name = x.Name, Index = i }).ToArray();
                        foreach (var e in headList)
                        {
                            Binding b = new Binding(string.Format("Properties[{0}].Value", e.Index));
                            grdTest.Columns.Add(new DataGridTextColumn { Header = e.Name, Binding = b, Width = new DataGridLength(1, DataGridLengthUnitType.Star), MinWidth = 120, IsReadOnly = true });
                        }
                    }
                    grdTest.ItemsSource = records;
                }
                pnPages.TotalPage = Convert.ToUInt32(m_iPageNo);
            }
        }

        /// <summary>
        /// Handles a event to open the selected voucher for edit
        /// </summary>
        /// <param name="sender">Object of row control</param>
        /// <param name="e">Selected Index</param>
        private async void grdTest_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (grdTest.CurrentItem == null)
                {
                    return;
                }

                //Getting the Voucher Number.
                long iToCompId = Convert.ToInt64(((grdTest.CurrentItem as PDCDetails).TransactionId).ToString().Split(',')[0]);

                // Only rows whose YearId is -1 can be opened. Any other value shows the back-track
                // error.
                if (Convert.ToInt32((grdTest.CurrentItem as PDCDetails).YearId.ToString()) != -1)
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgBackTrackError").ToString());
                    return;
                }


                if (iToCompId > 0)
                {
                    //Getting the VoucherType;
                    int iVoucherTypeTemp = Convert.ToInt32((grdTest.CurrentItem as PDCDetails).VoucherType);
                    // Looks up the menu permission whose TypeId matches the row's voucher type in
                    // the application's "Menu" property.
                    var resultPerm = (from p in ((DetailedMenuPermission[])Application.Current.Properties["Menu"]) where p.TypeId == Convert.ToInt32(iVoucherTypeTemp) select p).FirstOrDefault();
                    if ((resultPerm != null) && resultPerm.ActionId != null)
                    {
                        // Opens the voucher by back-track id with the permission's actions and
                        // waits for the popup task to finish before the reload below.
                        await new Transactions.UI.wndVoucherPopup().LoadDocAsync(0, iToCompId, LoadTransactionBy.BackTrackId, resultPerm.ActionId);
                    }
                    else
                    {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgNoPermission").ToString());
                    }
                    // Reloads from page 1 after the popup, or after the permission message, so
                    // changes made in the voucher are reflected.
                    btnFilter_Click(null, null);
                }
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //For saving records when no records are selected.
                List<PDCDetails> selectedRcrds = new List<PDCDetails>();

                // A bank must be picked first; SelectedID 0 or less shows "Please select Bank".
                if (opcBankChange.SelectedID > 0)
                {
                    if (records.Where(p => p.Select == true).Count() <= 0)
                    {
                        SetValidationMessage(true, "Select records to change bank");
                        return;
                    }
                    // PDCDisc is a comma-separated list of booleans, and each entry must parse as
                    // True or False. Rows with any true entry are left out of the bank change
                    // below and are carried over unchanged.
                    if (records.Where(p => (p.Select == true && p.PDCDisc.Split(',').ToArray().Any(z => Convert.ToBoolean(z)))).Count() > 0)
                    {
                        SetValidationMessage(true, "Vouchers with cheque dicounting cannot be changed. ");
                    }

                    PDCDetails[] arrPDCDetailsForSort;
                    // With reverse posting, payments take the new bank as DebitAccount and other
                    // types take it as CreditAccount. Each group is ordered by ReassignedVNo, and
                    // payments are placed first.
                    if (m_bReversePosting)
                    {
                        PDCDetails[] arrPDCDetailsRestOfTheType = null;

                        //Getting the records of payment and selecting only debit account to change.
                        arrPDCDetailsForSort = records.Where(p => (p.Select == true && p.ConvertedVoucherType == (int)VTTYPE.PAYMENT && !(p.PDCDisc.Split(',').ToArray().Any(z => Convert.ToBoolean(z))))).Select(p =>
                        new PDCDetails()
                        {

                            Select = p.Select,
                            BodyId = p.BodyId,
                            ConvertedVoucherType = p.ConvertedVoucherType,
                            CrAccount = opcBankChange.Text,
                            CreditAccount = p.CreditAccount,
                            DebitAccount = opcBankChange.SelectedID,
                            DebitAmt = p.DebitAmt,
                            CreditAmt = p.CreditAmt,
                            TransactionId = p.TransactionId,
                            VoucherNo = p.VoucherNo,
                            ExtraColumns = p.ExtraColumns,
                            FATag = p.FATag,
                            HeaderId = p.HeaderId,
                            ReassignedVNo = p.ReassignedVNo,
                            UpdatFA = p.UpdatFA,
                            VoucherType = p.VoucherType,
                            MDate = p.MDate,
                            YearId = p.YearId,
                            CustAcc = p.CustAcc,
                            MaturityDate = p.MaturityDate,
                            Amount = p.Amount,
                            Properties = p.Properties,
                            sCustAcc = p.sCustAcc,
                            PDCDisc = p.PDCDisc
                        }).ToArray();

                        arrPDCDetailsForSort = arrPDCDetailsForSort.OrderBy(p => p.ReassignedVNo).ToArray();

                        //Getting the records of other than payment and selecting only credit account to change.
                        arrPDCDetailsRestOfTheType = records.Where(p => (p.Select == true && p.ConvertedVoucherType != (int)VTTYPE.PAYMENT && !(p.PDCDisc.Split(',').ToArray().Any(z => Convert.ToBoolean(z))))).Select(p =>
                        new PDCDetails()
                        {
                            Select = p.Select,
                            BodyId = p.BodyId,
                            ConvertedVoucherType = p.ConvertedVoucherType,
                            CrAccount = opcBankChange.Text,
                            CreditAccount = opcBankChange.SelectedID,
                            DebitAccount = p.DebitAccount,
                            DebitAmt = p.DebitAmt,
                            CreditAmt = p.CreditAmt,
                            TransactionId = p.TransactionId,
                            VoucherNo = p.VoucherNo,
                            ExtraColumns = p.ExtraColumns,
                            FATag = p.FATag,
                            HeaderId = p.HeaderId,
                            ReassignedVNo = p.ReassignedVNo,
                            UpdatFA = p.UpdatFA,
                            VoucherType = p.VoucherType,
                            MDate = p.MDate,
                            YearId = p.YearId,
                            CustAcc = p.CustAcc,
                            MaturityDate = p.MaturityDate,
                            Amount = p.Amount,
                            Properties = p.Properties,
                            sCustAcc = p.sCustAcc,
                            PDCDisc = p.PDCDisc
                        }).ToArray();

                        arrPDCDetailsRestOfTheType = arrPDCDetailsRestOfTheType.OrderBy(p => p.ReassignedVNo).ToArray();
                        //Concating the arguments
                        arrPDCDetailsForSort = arrPDCDetailsForSort.Concat(arrPDCDetailsRestOfTheType).ToArray();
                        selectedRcrds = selectedRcrds.Concat(arrPDCDetailsForSort).ToList();
                    }
                    else
                    {
                        //Getting the records of payment and selecting only debit account to change.
                        selectedRcrds = records.Where(p => (p.Select == true && !(p.PDCDisc.Split(',').ToArray().Any(z => Convert.ToBoolean(z))))).Select(p =>
                        new PDCDetails()
                        {

                            Select = p.Select,
                            BodyId = p.BodyId,
                            ConvertedVoucherType = p.ConvertedVoucherType,
                            CrAccount = opcBankChange.Text,
                            CreditAccount = p.CreditAccount,
                            DebitAccount = opcBankChange.SelectedID,
                            DebitAmt = p.DebitAmt,
                            CreditAmt = p.CreditAmt,
                            TransactionId = p.TransactionId,
                            VoucherNo = p.VoucherNo,
                            ExtraColumns = p.ExtraColumns,
                            FATag = p.FATag,
                            HeaderId = p.HeaderId,
                            ReassignedVNo = p.ReassignedVNo,
                            UpdatFA = p.UpdatFA,
                            VoucherType = p.VoucherType,
                            MDate = p.MDate,
                            YearId = p.YearId,
                            CustAcc = p.CustAcc,
                            MaturityDate = p.MaturityDate,
                            Amount = p.Amount,
                            Properties = p.Properties,
                            sCustAcc = p.sCustAcc,
                            PDCDisc = p.PDCDisc
                        }).ToList();

                        selectedRcrds = selectedRcrds.OrderBy(p => p.ReassignedVNo).ToList();

                    }

                    //Getting the records that are not checked.
                    PDCDetails[] arrPDCDetailsUnChecked = null;
                    // Unselected and cheque-discounted rows are copied unchanged, ordered by
                    // ReassignedVNo, and appended after the changed rows.
                    arrPDCDetailsUnChecked = records.Where(p => (p.Select == false || p.PDCDisc.Split(',').ToArray().Any(z => Convert.ToBoolean(z)))).Select(p =>
                        new PDCDetails()
                        {
                            Select = p.Select,
                            BodyId = p.BodyId,
                            ConvertedVoucherType = p.ConvertedVoucherType,
                            CrAccount = p.CrAccount,
                            CreditAccount = p.CreditAccount,
                            DebitAccount = p.DebitAccount,
                            DebitAmt = p.DebitAmt,
                            CreditAmt = p.CreditAmt,
                            TransactionId = p.TransactionId,
                            VoucherNo = p.VoucherNo,
                            ExtraColumns = p.ExtraColumns,
                            FATag = p.FATag,
                            HeaderId = p.HeaderId,
                            ReassignedVNo = p.ReassignedVNo,
                            UpdatFA = p.UpdatFA,
                            VoucherType = p.VoucherType,
                            MDate = p.MDate,
                            YearId = p.YearId,
                            CustAcc = p.CustAcc,
                            MaturityDate = p.MaturityDate,
                            Amount = p.Amount,
                            Properties = p.Properties,
                            sCustAcc = p.sCustAcc,
                            PDCDisc = p.PDCDisc
                        }).ToArray();

                    arrPDCDetailsUnChecked = arrPDCDetailsUnChecked.OrderBy(p => p.ReassignedVNo).ToArray();
                    selectedRcrds = selectedRcrds.Concat(arrPDCDetailsUnChecked).ToList();
                    selectedRcrds.OrderBy(p => p.ConvertedVoucherType).OrderBy(p => p.ReassignedVNo).ToArray();
                    // The edited copies replace the bound rows. m_lstPDCVoucherDtls is not
                    // updated, so btnOk_Click sends the new bank, but any reload rebuilds the grid
                    // from the server rows.
                    records = new ObservableCollection<PDCDetails>(selectedRcrds.ToList() == null ? new List<PDCDetails>() : selectedRcrds.ToList());
                    grdTest.ItemsSource = records;
                }
                else
                {
                    SetValidationMessage(true, "Please select Bank");
                }
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }

        }

        private void grdTest_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                if (grdTest.CurrentColumn == null)
                {
                    return;
                }

                var currDisplayIndex = grdTest.CurrentColumn.DisplayIndex;
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }



        /// <summary>
        /// Static method to get datagrid cell.
        /// </summary>
        /// <param name="cellInfo"></param>
        /// <returns></returns>
        public static DataGridCell GetDataGridCell(DataGridCellInfo cellInfo)
        {
            // Returns null for an invalid cell, or when the column has no generated content for
            // the item, for example a row not yet realized. Otherwise it returns the content's
            // parent as a DataGridCell.
            if (!cellInfo.IsValid)
            {
                return null;
            }
            var cellContent = cellInfo.Column.GetCellContent(cellInfo.Item);
            if (cellContent == null)
            {
                return null;
            }
            return cellContent.Parent as DataGridCell;

        }

        private void grdTest_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                var currDisplayIndex = grdTest.CurrentColumn.DisplayIndex;

            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }


        private void grdTest_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var currDisplayIndex = grdTest.CurrentColumn.DisplayIndex;
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        private void opcBankHidden_SelectedIDChanged(object sender, FControls.OptionArgs o)
        {

        }

        private void opcBankHidden_KeyDown(object sender, KeyEventArgs e)
        {

        }
        #endregion
    }
}
