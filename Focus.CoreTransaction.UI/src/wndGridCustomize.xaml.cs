/*
 * Builds a popup where the user picks which grid columns to show, in what order, and with what
 * width and decimal precision. Each constructor stores the incoming GridCustomization array and
 * its mode flags, then CreateCustomizeList turns every entry into a checkable list item whose
 * LBITag carries the column settings. In bank-deposit and allocation modes it also appends extra
 * fields fetched from the transaction server. The selection, up/down and lost-focus handlers edit
 * those tags and the item order in place. GetFieldCustomize reads the checked items back into a
 * new array, which OK stores in GridCustomizationProp with DialogResultSave set to true, while
 * Cancel only sets the flag to false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Focus.CoreTransaction.DataStructs;
using FControls;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.TranSettings.DataStructs;
using System.Linq;
namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndGridCustomize.xaml
    /// </summary>
    public partial class wndGridCustomize : FPopupWindow
    {
        #region"Variables"

        /// <summary>
        /// Column settings passed in by the caller. Entry i becomes list item i, and a null or
        /// empty array leaves the list empty and skips every server lookup.
        /// </summary>
        GridCustomization[] m_arrGridCustomization;
        /// <summary>
        /// Starts at the company default currency decimals. CreateCustomizeList and
        /// GetFieldCustomize overwrite it from objBankReconciliationDtls before each precision
        /// calculation that uses it.
        /// </summary>
        public int m_iDecimalsOfTransCurr = GlobalPref.DefCurrency.NoofDecimals;
        /// <summary>
        /// New instance owned by this window. Only its two decimal-count properties are read, as
        /// fallbacks for FX and local-currency precision.
        /// </summary>
        BankReconciliationDtls objBankReconciliationDtls = new BankReconciliationDtls();

        /// <summary>
        /// Allocation screen in use. Constructors that take none leave it at the enum's zero value,
        /// and GetFieldCustomize copies it into ScreenTypeId whenever its integer value is not
        /// negative.
        /// </summary>
        AllocationType iScreenType;
        /// <summary>
        /// Set only by the constructor taking just an array and by the one taking an array with a
        /// currency value. When true, CreateCustomizeList lists the passed columns and adds nothing
        /// else.
        /// </summary>
        bool IsBRS;
        /// <summary>
        /// Chooses the body variant of the allocation field lookup and the 0x01000000 field-id
        /// filter instead of the header filters.
        /// </summary>
        bool isBody;
        /// <summary>
        /// When set, and IsBRS is false, CreateCustomizeList also offers server voucher fields that
        /// carry any of four high field-id bits.
        /// </summary>
        bool isBankDeposit;
        /// <summary>
        /// True only after the constructor that takes a body flag, whatever that flag's value. It
        /// then selects the line-wise action types for the pick-list and work-order header lookups.
        /// </summary>
        bool isLineWiseAllocation;
        public int m_iNoOfDecimalsinLocalCurr;
        int iBankDefaultCurrency;
        #endregion
        #region"Constructors"
        /// <summary>
        /// The parameterless form builds no list items and only hooks Closing, so the list starts
        /// empty.
        /// </summary>
        public wndGridCustomize()
        {
            InitializeComponent();
            this.Closing += new System.ComponentModel.CancelEventHandler(wndGridCustomize_Closing);
        }

        /// <summary>
        /// BRS mode: IsBRS is set before CreateCustomizeList runs, so only the passed columns are
        /// listed.
        /// </summary>
        public wndGridCustomize(GridCustomization[] arrGridCustomization)
        {
            InitializeComponent();
            IsBRS = true;
            m_arrGridCustomization = arrGridCustomization;
            CreateCustomizeList();
            this.Closing += new System.ComponentModel.CancelEventHandler(wndGridCustomize_Closing);
        }

        /// <summary>
        /// BRS mode as above, plus a currency value used as the DefaultCurrency precision fallback.
        /// </summary>
        public wndGridCustomize(GridCustomization[] arrGridCustomization,int iDefcCurr)
        {
            InitializeComponent();
            IsBRS = true;
            m_arrGridCustomization = arrGridCustomization;
            CreateCustomizeList();
            // Assigned after the list is built, so the initial DefaultCurrency tags still fall
            // back to the company decimals, while GetFieldCustomize later sees this value.
            iBankDefaultCurrency = iDefcCurr;
            this.Closing += new System.ComponentModel.CancelEventHandler(wndGridCustomize_Closing);
        }

        /// <summary>
        /// Allocation mode: iScreenType must be set before CreateCustomizeList, because it drives
        /// both the forced-column rules and the server lookup.
        /// </summary>
        public wndGridCustomize(GridCustomization[] arrGridCustomization, AllocationType ScreenType)
        {
            InitializeComponent();
            m_arrGridCustomization = arrGridCustomization;
            iScreenType = ScreenType;
            CreateCustomizeList();
            this.Closing += new System.ComponentModel.CancelEventHandler(wndGridCustomize_Closing);
        }

        /// <summary>
        /// Line-wise allocation: isBody and isLineWiseAllocation are set before the list is built,
        /// and the SP1 element is hidden.
        /// </summary>
        public wndGridCustomize(GridCustomization[] arrGridCustomization, AllocationType ScreenType,bool bBody)
        {
            InitializeComponent();
            m_arrGridCustomization = arrGridCustomization;
            iScreenType = ScreenType;
            isBody = bBody;
            isLineWiseAllocation = true;
            SP1.Visibility = Visibility.Hidden;
            CreateCustomizeList();
            this.Closing += new System.ComponentModel.CancelEventHandler(wndGridCustomize_Closing);
        }

        /// <summary>
        /// Default mode: right after building the list, GridCustomizationProp is filled from the
        /// items that start checked. A caller can therefore read the default column set without
        /// showing the window or pressing OK.
        /// </summary>
        public wndGridCustomize(GridCustomization[] arrGridCustomization,bool IsDefault)
        {
            InitializeComponent();
            m_arrGridCustomization = arrGridCustomization;
            CreateCustomizeList();
            this.Closing += new System.ComponentModel.CancelEventHandler(wndGridCustomize_Closing);
            GridCustomizationProp = GetFieldCustomize();
        }

        /// <summary>
        /// Same as default mode, but isBankDeposit is set first so the bank-deposit server fields
        /// are already in the list when GridCustomizationProp is captured.
        /// </summary>
        public wndGridCustomize(GridCustomization[] arrGridCustomization, bool IsDefault,bool bBankDeposit)
        {
            InitializeComponent();
            isBankDeposit = bBankDeposit;
            m_arrGridCustomization = arrGridCustomization;
            CreateCustomizeList();
            this.Closing += new System.ComponentModel.CancelEventHandler(wndGridCustomize_Closing);
            GridCustomizationProp = GetFieldCustomize();
        }

        #endregion
        #region"Methods"

        /// <summary>
        /// Fills lbColumnsList in two passes. The first adds one item per passed column, with check
        /// state, visibility and read-only flags forced for known field names and precision
        /// resolved per field. The second runs outside BRS mode and appends items for server
        /// voucher fields whose names are not already among the passed columns.
        /// </summary>
        private void CreateCustomizeList()
        {
            // Collects the server fields to append; it stays empty when no lookup runs.
            List<VWVoucherFields> vVoucherFields = new List<VWVoucherFields>();
            Output objReturn = new Output();

            // Everything below, including the server lookups, runs only for a non-empty array.
            if (m_arrGridCustomization != null && m_arrGridCustomization.Length > 0)
            {

                for (int i = 0; i < m_arrGridCustomization.Length; i++)
                {
                    FChkListBoxItem item = new FChkListBoxItem();
                    string sFieldName = m_arrGridCustomization[i].FieldName;

                    // The saved Exist flag sets the initial check state. The name rules below can
                    // override it, and a later rule wins over an earlier one.
                    if (m_arrGridCustomization[i].Exist)
                    {
                        item.IsChecked = true;
                    }
                    else
                    {
                        item.IsChecked = false;
                    }


                    // These key columns are forced checked, hidden and read-only, so
                    // GetFieldCustomize returns them even when they were saved as not existing.
                    if (string.Compare(sFieldName, "iTransactionId") == 0 || string.Compare(sFieldName, "iGateId") == 0 || string.Compare(sFieldName, "iUserId") == 0 ||
                        string.Compare(sFieldName, "iBin") == 0 || string.Compare(sFieldName, "iBinTo") == 0 || string.Compare(sFieldName, "iToTransactionId") == 0 ||
                        string.Compare(sFieldName, "sGroupPickId") == 0 || string.Compare(sFieldName, "iInvTag") == 0)
                    {
                        item.IsChecked = true;
                        item.Visibility = Visibility.Hidden;
                        item.ReadOnly = true;
                    }
                    // iBodyId gets the opposite treatment: hidden and read-only but unchecked, so
                    // it is left out of the returned column set.
                    if (string.Compare(sFieldName, "iBodyId") == 0)
                    {
                        item.IsChecked = false;
                        item.Visibility = Visibility.Hidden;
                        item.ReadOnly = true;
                    }

                    // Core columns stay visible but are forced checked and read-only. btnUp_Click
                    // and btnDown_Click check that read-only flag before moving the selected item.
                    if (string.Compare(sFieldName, "BRSStatus")== 0 ||string.Compare(sFieldName, "iVoucherType") == 0 || string.Compare(sFieldName, "sVoucherNo") == 0 || 
                        string.Compare(sFieldName, "Date") == 0 || string.Compare(sFieldName, "Code") == 0 ||  string.Compare(sFieldName, "BookNo") == 0 || 
                        string.Compare(sFieldName, "iDueDate") == 0 || string.Compare(sFieldName, "Amount") == 0 || string.Compare(sFieldName, "DebitAmount") == 0 ||
                        string.Compare(sFieldName, "CreditAmount") == 0 || string.Compare(sFieldName, "sChequeNo") == 0 || string.Compare(sFieldName, "sName") == 0 ||
                        string.Compare(sFieldName, "sBin") == 0 || string.Compare(sFieldName, "sBinTo") == 0 || string.Compare(sFieldName, "iUnitId") == 0 ||
                        string.Compare(sFieldName, "iPriority") == 0)
                    {
                        item.IsChecked = true;
                        item.ReadOnly = true;
                    }

                    // Allocation screens add their own rules on top of the general ones; for any
                    // other screen type these two blocks are skipped.
                    if (iScreenType == AllocationType.IssueAllocation || iScreenType == AllocationType.PreOrder ||
                        iScreenType == AllocationType.PickListAllocation || iScreenType == AllocationType.Indent ||
                        iScreenType == AllocationType.WorkOrderAllocation || iScreenType == AllocationType.WorkOrderIssueAllocation ||
                        iScreenType == AllocationType.WorkOrderInwardAllocation || iScreenType == AllocationType.TransferAllocation)
                    {
                        // iHeaderId, iTransactionId and iProductId get the same checked, hidden,
                        // read-only treatment as the key columns above.
                        if (string.Compare(sFieldName, "iHeaderId") == 0||string.Compare(sFieldName, "iTransactionId") == 0 || string.Compare(sFieldName, "iProductId") == 0)
                        {
                            item.IsChecked = true;
                            item.Visibility = Visibility.Hidden;
                            item.ReadOnly = true;
                        }
                        // Allocation working columns stay visible and are always checked.
                        // sVoucherNo is also in the general list, and both rules give it the same
                        // flags.
                        if (string.Compare(sFieldName, "sVoucherNo") == 0 || string.Compare(sFieldName, "DocNo") == 0 || 
                            string.Compare(sFieldName, "ExpectedRecDate") == 0 || string.Compare(sFieldName, "Qty") == 0 ||
                            string.Compare(sFieldName, "iAllocatedUserId") == 0 || string.Compare(sFieldName, "bLineWiseAllocation") == 0 || 
                            string.Compare(sFieldName, "sProduct") == 0 || string.Compare(sFieldName, "Quantity") == 0 || 
                            string.Compare(sFieldName, "AllocatedUserId") == 0 || string.Compare(sFieldName, "sProductName") == 0 || 
                            string.Compare(sFieldName, "sCarton") == 0)
                        {
                            item.IsChecked = true;
                            item.ReadOnly = true;
                        }

                    }

                    // The tag carries the editable column settings. ColumnIndex starts as the
                    // position in the passed array, while GetFieldCustomize later uses the item's
                    // list position instead.
                    LBITag tagValue = new LBITag();
                    tagValue.ColumnIndex = i;
                    tagValue.FieldName = sFieldName;
                    tagValue.HeaderText = m_arrGridCustomization[i].HeaderText;
                    tagValue.Width = m_arrGridCustomization[i].Width;
                    tagValue.FieldId = m_arrGridCustomization[i].FieldId;


                    // These decimal counts are re-read on every iteration and feed the FX and
                    // local-currency fallbacks below.
                    m_iDecimalsOfTransCurr = objBankReconciliationDtls.NoOfDecimalsinTransCurrency;
                    m_iNoOfDecimalsinLocalCurr = objBankReconciliationDtls.NoOfDecimalsinLocalCurrency;

                    // Debit and credit: a saved value of 0 means the company default. For example,
                    // iPrecision 0 with 2 default decimals gives 2, while a saved 4 stays 4.
                    if (tagValue.FieldName == "DebitAmount"
                             || tagValue.FieldName == "CreditAmount")
                    {
                        tagValue.Precision = m_arrGridCustomization[i].iPrecision == 0 ? GlobalPref.DefCurrency.NoofDecimals : m_arrGridCustomization[i].iPrecision;
                    }
                    else if (tagValue.FieldName == "mFXAmount1"
                        || tagValue.FieldName == "mFXAmount2")
                    {
                        // FX amounts: a positive saved precision wins. Otherwise the larger of the
                        // default decimals and the transaction-currency decimals is used, e.g.
                        // default 2 and transaction 3 gives 3.
                        tagValue.Precision = m_arrGridCustomization[i].iPrecision > 0 ? m_arrGridCustomization[i].iPrecision : GlobalPref.DefCurrency.NoofDecimals > m_iDecimalsOfTransCurr
                                                                                             ? GlobalPref.DefCurrency.NoofDecimals : m_iDecimalsOfTransCurr;
                    }
                    else if (tagValue.FieldName == "fLocalAmount1"
                       || tagValue.FieldName == "fLocalAmount2" || tagValue.FieldName == "fLocalAmount2")
                    {
                        // Local amounts follow the same rule with the local-currency decimals,
                        // e.g. saved 0, default 2 and local 0 gives 2.
                        tagValue.Precision = m_arrGridCustomization[i].iPrecision > 0 ? m_arrGridCustomization[i].iPrecision : GlobalPref.DefCurrency.NoofDecimals > m_iNoOfDecimalsinLocalCurr 
                                                                                             ? GlobalPref.DefCurrency.NoofDecimals : m_iNoOfDecimalsinLocalCurr;
                    }

                    else if (tagValue.FieldName == "DefaultCurrency")
                    {
                        // DefaultCurrency: a positive saved precision comes first, then a positive
                        // iBankDefaultCurrency, then the company default decimals.
                        tagValue.Precision = m_arrGridCustomization[i].iPrecision > 0 ? m_arrGridCustomization[i].iPrecision : (iBankDefaultCurrency > 0 ? iBankDefaultCurrency : GlobalPref.DefCurrency.NoofDecimals);
                    }
                    else if (tagValue.FieldName == "LocalCurrency")
                    {
                         // LocalCurrency: a positive saved precision comes first, then a positive
                         // local-currency decimal count, then the company default. Unlike the FX
                         // rule, this takes the first positive value rather than the larger one.
                         tagValue.Precision = m_arrGridCustomization[i].iPrecision > 0 ? m_arrGridCustomization[i].iPrecision : ( m_iNoOfDecimalsinLocalCurr > 0 ? m_iNoOfDecimalsinLocalCurr : GlobalPref.DefCurrency.NoofDecimals);
                    }
                    else
                    {
                        // Every other field keeps its saved precision unchanged, including 0.
                        tagValue.Precision = m_arrGridCustomization[i].iPrecision;
                    }

                    // The tag must be attached before the item is added, because every handler and
                    // GetFieldCustomize read the settings back from it.
                    item.Tag = tagValue;

                    // The saved header text is what the user sees in the list.
                    item.Content = m_arrGridCustomization[i].HeaderText;
                    lbColumnsList.Items.Add(item);
                }


                // BRS mode stops here. Bank-deposit and allocation modes fetch extra candidate
                // fields from the server.
                if (!IsBRS)
                {
                    if (isBankDeposit)
                    {
                        // The action type is masked with 0xFF00 before sending, which leaves
                        // 0x1200 unchanged because its low byte is already zero.
                        int iActionType = 0x1200;
                        objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest,
                                                                new object[]
                                     { 
                                        TransMethods.GetListofVWVoucherFields,
                                        iActionType & 0xFF00,
                                        GlobalPref.CompId,0 });
                        // The cast assumes ReturnData is a VWVoucherFields array. A server message
                        // is shown, and missing data leaves no voucher fields to add.
                        if (objReturn.Message != null)
                            FMessageBox.Show(objReturn.Message);
                        vVoucherFields = objReturn.ReturnData != null ? ((VWVoucherFields[])objReturn.ReturnData).ToList() : new List<VWVoucherFields>();
                        // Keeps only server fields with at least one of the bits 0x01000000 to
                        // 0x08000000 set. For example, field id 0x02000005 passes and 0x00000005
                        // does not.
                        vVoucherFields = vVoucherFields.Where(p => (p.iFieldId & 0x01000000) > 0 || (p.iFieldId & 0x02000000) > 0 ||
                                                                 (p.iFieldId & 0x04000000) > 0 || (p.iFieldId & 0x08000000) > 0).ToList();
                        foreach (VWVoucherFields vVoucherField in vVoucherFields)
                        {
                            // A field already present in the passed array is skipped, so no column
                            // is listed twice. Matching is by exact, case-sensitive name.
                            if (m_arrGridCustomization.Where(p => p.FieldName == vVoucherField.sFieldName).Count() <= 0)
                            {
                                LBITag tagValue = new LBITag();
                                FChkListBoxItem item = new FChkListBoxItem();
                                // New items get a ColumnIndex one past the current count, e.g.
                                // with 6 items listed the next gets 7. GetFieldCustomize ignores
                                // this and numbers items by position.
                                int iIndex = lbColumnsList.Items.Count + 1;
                                tagValue.ColumnIndex = iIndex;
                                tagValue.FieldName = vVoucherField.sFieldName;
                                // With no saved header text, the raw field name serves as both
                                // header and displayed content, and width and precision stay at 0.
                                tagValue.HeaderText = vVoucherField.sFieldName;
                                tagValue.FieldId = vVoucherField.iFieldId;

                                item.Tag = tagValue;
                                item.Content = vVoucherField.sFieldName;
                                lbColumnsList.Items.Add(item);
                            }

                        }
                    }



                    // Allocation lookup: each screen type maps to a fixed action type, with body
                    // and header variants chosen by isBody.
                    if (iScreenType == AllocationType.IssueAllocation || iScreenType == AllocationType.PreOrder ||
                        iScreenType == AllocationType.PickListAllocation || iScreenType == AllocationType.Indent ||
                        iScreenType == AllocationType.WorkOrderAllocation || iScreenType == AllocationType.WorkOrderIssueAllocation ||
                        iScreenType == AllocationType.WorkOrderInwardAllocation || iScreenType == AllocationType.TransferAllocation)
                    {
                        VWVoucherFields[] arr = null;
                        // Body variant: every action type is masked with 0xFF00, which keeps these
                        // values unchanged because their low bytes are zero. IssueAllocation and
                        // PreOrder share 0x2300.
                        if (isBody)
                        {
                            if (iScreenType == AllocationType.IssueAllocation)
                            {
                                int iActionType = 0x2300;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType & 0xFF00,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.PreOrder)
                            {
                                int iActionType = 0x2300;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType & 0xFF00,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.PickListAllocation)
                            {
                                int iActionType = 0x2F00;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType & 0xFF00,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.Indent)
                            {
                                int iActionType = 0x2B00;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType & 0xFF00,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.WorkOrderAllocation)
                            {
                                int iActionType = 0x2900;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType & 0xFF00,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.WorkOrderIssueAllocation)
                            {
                                int iActionType = 0x2500;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType & 0xFF00,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.WorkOrderInwardAllocation)
                            {
                                int iActionType = 0x2700;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType & 0xFF00,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.TransferAllocation)
                            {
                                int iActionType = 0x2D00;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType & 0xFF00,GlobalPref.CompId,0});
                            }
                        }
                        else
                        {
                             // The header variant sends the action type unmasked. Most values
                             // match the body ones, but the pick-list and work-order allocations
                             // depend on isLineWiseAllocation.
                             if (iScreenType == AllocationType.IssueAllocation)
                            {
                                int iActionType = 0x2300;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType & 0xFF00,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.PreOrder)
                            {
                                int iActionType = 0x2300;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType & 0xFF00,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.PickListAllocation)
                            {
                                // Outside line-wise mode, the pick-list action type comes from the
                                // POAllocation company preference, read from the Preference entry
                                // in the application properties. It is sent exactly as returned.
                                int iActionType = isLineWiseAllocation ? 0x2F00
                                        : Preference.GetValue(((CompanyPreferences)Application.Current.Properties["Preference"]), PreferenceCategories.POAllocation, 1);
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                       iActionType,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.Indent)
                            {
                                int iActionType = 0x2B00;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.WorkOrderAllocation)
                            {
                                // Work-order allocation uses 0x2900 in line-wise mode and 0x2C00
                                // otherwise.
                                int iActionType = isLineWiseAllocation ? 0x2900 : 0x2C00;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.WorkOrderIssueAllocation)
                            {
                                int iActionType = 0x2500;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.WorkOrderInwardAllocation)
                            {
                                int iActionType = 0x2700;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType,GlobalPref.CompId,0});
                            }
                            else if (iScreenType == AllocationType.TransferAllocation)
                            {
                                int iActionType = 0x2D00;
                                objReturn = Connection.CallServeRequest(ServiceType.TransactionRequest, new object[]{ TransMethods.GetListofVWVoucherFields,
                                        iActionType,GlobalPref.CompId,0});
                            }
                        
                        }
                        // A server message is shown and the method returns, so only the passed
                        // columns stay listed. With no message and no data, nothing is appended
                        // either.
                        if (objReturn.Message != null)
                        {
                            FMessageBox.Show(objReturn.Message);
                            return;
                        }
                        else if (objReturn.ReturnData != null)
                        {
                            // Filters the returned fields per screen. Pick-list headers keep
                            // 0x04000000 fields plus CustomerAC. Issue, indent, transfer and
                            // PreOrder headers also keep VendorAC and SalesAC. Body lookups keep
                            // 0x01000000 fields, and the remaining work-order headers keep only
                            // 0x04000000 fields.
                            if (iScreenType == AllocationType.PickListAllocation && !isBody)
                            {
                                vVoucherFields = ((VWVoucherFields[])objReturn.ReturnData).ToList();
                                vVoucherFields = vVoucherFields.Where(p => (p.iFieldId & 0x04000000) > 0 || p.sFieldName == "CustomerAC").ToList();
                                // arr receives the unfiltered array here and is filtered by the
                                // matching rule further down.
                                arr = (VWVoucherFields[])objReturn.ReturnData;
                            }
                            else if ((iScreenType == AllocationType.IssueAllocation || iScreenType == AllocationType.Indent
                                    || iScreenType == AllocationType.TransferAllocation) && !isBody)
                            {
                                vVoucherFields = ((VWVoucherFields[])objReturn.ReturnData).ToList();
                                vVoucherFields = vVoucherFields.Where(p => (p.iFieldId & 0x04000000) > 0 || p.sFieldName == "VendorAC" || p.sFieldName == "SalesAC"
                                                                                                            || p.sFieldName == "CustomerAC").ToList();
                                arr = (VWVoucherFields[])objReturn.ReturnData;
                            }
                            else if ((iScreenType == AllocationType.PreOrder || iScreenType == AllocationType.Indent
                                    || iScreenType == AllocationType.TransferAllocation) && !isBody)
                            {
                                vVoucherFields = ((VWVoucherFields[])objReturn.ReturnData).ToList();
                                vVoucherFields = vVoucherFields.Where(p => (p.iFieldId & 0x04000000) > 0 || p.sFieldName == "VendorAC" || p.sFieldName == "SalesAC"
                                                                                                            || p.sFieldName == "CustomerAC").ToList();
                                arr = (VWVoucherFields[])objReturn.ReturnData;
                            }
                            else if (isBody)
                            {
                                vVoucherFields = ((VWVoucherFields[])objReturn.ReturnData).ToList();
                                vVoucherFields = vVoucherFields.Where(p => (p.iFieldId & 0x01000000) > 0).ToList();
                                arr = (VWVoucherFields[])objReturn.ReturnData;
                            }
                            else
                            {
                                vVoucherFields = ((VWVoucherFields[])objReturn.ReturnData).ToList();
                                vVoucherFields = vVoucherFields.Where(p => (p.iFieldId & 0x04000000) > 0).ToList();
                                arr = (VWVoucherFields[])objReturn.ReturnData;
                            }

                            // arr is assigned in every branch above, and the same per-screen
                            // filter is applied to it as to vVoucherFields.
                            if (arr != null)
                            {
                                if (iScreenType == AllocationType.PickListAllocation && !isBody)
                                {
                                    arr = arr.Where(p => (p.iFieldId & 0x04000000) > 0 || p.sFieldName == "CustomerAC").ToArray();
                                }
                                else if ((iScreenType == AllocationType.IssueAllocation || iScreenType == AllocationType.Indent
                                        || iScreenType == AllocationType.TransferAllocation) && !isBody)
                                {
                                    arr = arr.Where(p => (p.iFieldId & 0x04000000) > 0 || p.sFieldName == "VendorAC" || p.sFieldName == "SalesAC" || p.sFieldName == "CustomerAC").ToArray();
                                }
                                else if ((iScreenType == AllocationType.PreOrder || iScreenType == AllocationType.Indent
                                        || iScreenType == AllocationType.TransferAllocation) && !isBody)
                                {
                                    arr = arr.Where(p => (p.iFieldId & 0x04000000) > 0 || p.sFieldName == "VendorAC" || p.sFieldName == "SalesAC" || p.sFieldName == "CustomerAC").ToArray();
                                }
                                else if (isBody)
                                {
                                    arr = arr.Where(p => (p.iFieldId & 0x01000000) > 0).ToArray();
                                }
                                else
                                {
                                    arr = arr.Where(p => (p.iFieldId & 0x04000000) > 0).ToArray();
                                }
                            }

                            // Merges arr into vVoucherFields by field name, adding only names that
                            // are not already present.
                            foreach (VWVoucherFields vVoucherField in arr)
                            {
                                if (vVoucherFields.Where(p => p.sFieldName == vVoucherField.sFieldName).Count() <= 0)
                                {
                                    vVoucherFields.Add(vVoucherField);
                                }
                            }

                            // Appends each remaining server field as a new item, unless the passed
                            // array already has a column with that name.
                            foreach (VWVoucherFields vVoucherField in vVoucherFields)
                            {
                                if (m_arrGridCustomization.Where(p => p.FieldName == vVoucherField.sFieldName).Count() <= 0)
                                {
                                    LBITag tagValue = new LBITag();
                                    FChkListBoxItem item = new FChkListBoxItem();
                                    // Numbered the same way as in the bank-deposit branch: one
                                    // past the current item count.
                                    int iIndex = lbColumnsList.Items.Count + 1;
                                    tagValue.ColumnIndex = iIndex;
                                    tagValue.FieldName = vVoucherField.sFieldName;
                                    tagValue.HeaderText = vVoucherField.sFieldName;
                                    tagValue.FieldId = vVoucherField.iFieldId;

                                    item.Tag = tagValue;
                                    item.Content = vVoucherField.sFieldName;
                                    lbColumnsList.Items.Add(item);
                                }

                            }
                        }
                    }
                }

            }
        }

        #endregion

        #region"Events"


        /// <summary>
        /// Runs on every close, including after OK, and sets DialogResult to false each time.
        /// Callers read the outcome from DialogResultSave and GridCustomizationProp.
        /// </summary>
        private void wndGridCustomize_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Shows the selected column's settings. A checked item shows its tag's width and
        /// precision, an unchecked one shows 0 and 0 without changing the tag, and an item without
        /// a tag leaves the boxes as they were.
        /// </summary>
        private void lbColumnsList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                if (lbColumnsList.SelectedItem != null && lbColumnsList.SelectedIndex >= 0 && (lbColumnsList.SelectedItem as FChkListBoxItem).Tag!=null)
                {
                    if ((lbColumnsList.SelectedItem as FChkListBoxItem).IsChecked)
                    {
                        txtColWidth.Text = "";
                        txtColPrecision.Text = "";
                        // Width and precision come from the tag, so values typed earlier for this
                        // item reappear when it is selected again.
                        txtColWidth.Text = ((lbColumnsList.SelectedItem as FChkListBoxItem).Tag as LBITag).Width.ToString();
                        txtColPrecision.Text = ((lbColumnsList.SelectedItem as FChkListBoxItem).Tag as LBITag).Precision.ToString();
                    }
                    else
                    {
                        txtColWidth.Text = "0";
                        txtColPrecision.Text = "0";
                    }
                }
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message);
            }
        }

        /// <summary>
        /// Moves the selected item up one place only when neither it nor the item above is
        /// read-only. With no selection, or with the first item selected, nothing happens.
        /// </summary>
        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FChkListBoxItem selectedItem = null;
                if (lbColumnsList.SelectedItem == null) return;
                if (lbColumnsList.SelectedIndex <= 0) return;
                int iIndex = 0;
                iIndex = lbColumnsList.SelectedIndex - 1;
                // This is the item directly above the selection; its read-only flag also blocks
                // the swap.
                FChkListBoxItem unselectedItem = (lbColumnsList.Items[iIndex] as FChkListBoxItem);
                selectedItem = (lbColumnsList.SelectedItem as FChkListBoxItem);

                if (!selectedItem.ReadOnly && !unselectedItem.ReadOnly)
                {
                    // The item is removed at its current index and reinserted one place higher,
                    // e.g. an item at index 3 is removed and reinserted at 2.
                    lbColumnsList.Items.RemoveAt(lbColumnsList.SelectedIndex);
                    lbColumnsList.Items.Insert(iIndex, selectedItem);
                }

                // The selection is restored after the move, so repeated clicks keep moving the
                // same item.
                lbColumnsList.SelectedItem = selectedItem;
            }
            catch(Exception error)
            {
                MessageBox.Show(error.Message);
            }
        }

        /// <summary>
        /// Moves the selected item down one place when it is not read-only. The last item stays
        /// put, because its target index would reach Items.Count.
        /// </summary>
        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FChkListBoxItem selectedItem = null;
                if (lbColumnsList.SelectedItem == null) return;
                if (lbColumnsList.SelectedIndex >= lbColumnsList.Items.Count) return;

                int iIndex = 0;
                iIndex = lbColumnsList.SelectedIndex + 1;

                // Example: with 5 items and index 4 selected, iIndex becomes 5 and the method
                // returns.
                if (iIndex >= lbColumnsList.Items.Count) return;

                selectedItem = (lbColumnsList.SelectedItem as FChkListBoxItem);
                if (!selectedItem.ReadOnly)
                {
                    // After the removal, later items shift up, so inserting at the old index plus
                    // one puts the item just below its former neighbour.
                    lbColumnsList.Items.RemoveAt(lbColumnsList.SelectedIndex);
                    lbColumnsList.Items.Insert(iIndex, selectedItem);
                }
                lbColumnsList.SelectedItem = selectedItem;
            }
            catch(Exception error)
            {
                MessageBox.Show(error.Message);
            }
        }

        /// <summary>
        /// Stores the typed width in the selected item's tag. Empty text leaves the tag unchanged.
        /// Text that is not a whole number within the Int16 range raises an exception, which is
        /// shown as a message.
        /// </summary>
        private void txtColWidth_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if(lbColumnsList.SelectedItem !=null && txtColWidth.Text.Length > 0)
                {
                    ((lbColumnsList.SelectedItem as FChkListBoxItem).Tag as LBITag).Width = Convert.ToInt16(txtColWidth.Text);
                }
                else if(lbColumnsList.SelectedItem ==null)
                {
                    MessageBox.Show("Select the column first");
                }
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message);
            }
        }

        private void cmbTextAlign_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// GetFieldCustomize must run before Close, because it reads the live list items; Close
        /// then raises Closing.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            GridCustomizationProp = GetFieldCustomize();
            DialogResultSave = true;
            this.Close();
        }

        /// <summary>
        /// Rebuilds the column array from the list in its current order. Only checked items are
        /// returned, each with ColumnIndex set to its list position and precision resolved by the
        /// same per-field rules as CreateCustomizeList. A typed precision of 0 for the special
        /// currency fields therefore falls back to a default again.
        /// </summary>
        GridCustomization[] GetFieldCustomize()
        {
            GridCustomization objGridCustom = new GridCustomization();
            List<GridCustomization> li = new List<GridCustomization>();
            try
            {
                for (int i = 0; i < lbColumnsList.Items.Count; i++)
                {  
                    // Unchecked items are dropped, so the result can be shorter than the list;
                    // e.g. 8 items with 3 unchecked give 5 entries.
                    if ((lbColumnsList.Items[i] as FChkListBoxItem).IsChecked)
                    {
                        objGridCustom = new GridCustomization();
                        // A checked item without a tag still adds an empty GridCustomization
                        // entry.
                        if ((lbColumnsList.Items[i] as FChkListBoxItem).Tag != null)
                        {
                            if ((int)iScreenType >= 0)
                            {
                                objGridCustom.ScreenTypeId = Convert.ToInt32(iScreenType);
                            }
                            // The list position, not the tag's ColumnIndex, becomes the saved
                            // index, which is how the up and down moves take effect.
                            objGridCustom.ColumnIndex = i;
                            objGridCustom.FieldName = ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).FieldName;
                            objGridCustom.HeaderText = ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).HeaderText;
                            objGridCustom.Width = ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).Width;
                            objGridCustom.FieldId = ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).FieldId;

                            // The decimal counts are re-read for each checked item before the
                            // precision fallbacks below.
                            m_iDecimalsOfTransCurr = objBankReconciliationDtls.NoOfDecimalsinTransCurrency;
                            m_iNoOfDecimalsinLocalCurr = objBankReconciliationDtls.NoOfDecimalsinLocalCurrency;

                            if (objGridCustom.FieldName == "DebitAmount"
                                        || objGridCustom.FieldName == "CreditAmount")
                            {
                                // Same rule as when the list was built: a typed 0 for debit or
                                // credit becomes the company default decimals.
                                objGridCustom.iPrecision = ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).Precision == 0 ? GlobalPref.DefCurrency.NoofDecimals : ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).Precision;
                            }
                            else if (objGridCustom.FieldName == "mFXAmount1"
                                || objGridCustom.FieldName == "mFXAmount2")
                            {
                                objGridCustom.iPrecision = ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).Precision > 0 ? ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).Precision : GlobalPref.DefCurrency.NoofDecimals > m_iDecimalsOfTransCurr
                                                                                             ? GlobalPref.DefCurrency.NoofDecimals : m_iDecimalsOfTransCurr;
                            }
                            else if (objGridCustom.FieldName == "fLocalAmount1"
                               || objGridCustom.FieldName == "fLocalAmount2" || objGridCustom.FieldName == "fLocalAmount2")
                            {
                                objGridCustom.iPrecision = ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).Precision > 0 ? ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).Precision : GlobalPref.DefCurrency.NoofDecimals > m_iNoOfDecimalsinLocalCurr
                                                                                             ? GlobalPref.DefCurrency.NoofDecimals : m_iNoOfDecimalsinLocalCurr;
                            }
                            else if (objGridCustom.FieldName == "DefaultCurrency")
                            {
                                // Here iBankDefaultCurrency holds the value passed to the currency
                                // constructor, so when no precision was typed, a positive value
                                // takes precedence over the company default.
                                objGridCustom.iPrecision = ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).Precision > 0 ? ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).Precision : (iBankDefaultCurrency > 0 ? iBankDefaultCurrency : GlobalPref.DefCurrency.NoofDecimals);
                            }
                            else if (objGridCustom.FieldName == "LocalCurrency" )
                            {
                                objGridCustom.iPrecision = ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).Precision > 0 ? ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).Precision : (m_iNoOfDecimalsinLocalCurr >0 ? m_iNoOfDecimalsinLocalCurr : GlobalPref.DefCurrency.NoofDecimals);
                            }
                            else
                            {
                                objGridCustom.iPrecision = ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).Precision;
                            }
                        }
                        // Added whether or not the tag was present.
                        li.Add(objGridCustom);
                    }
                }
                
            }
            catch (Exception Ex)
            {
                // An exception stops the loop, but the entries gathered so far are still returned
                // after the message.
                MessageBox.Show(Ex.Message);
            }
            return li.ToArray();
        }
        /// <summary>
        /// Leaves GridCustomizationProp as it was: null for most constructors, or the default set
        /// captured by the IsDefault constructors.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResultSave = false;
            this.Close();
        }

        /// <summary>
        /// Result for the caller, set by OK or, at construction, by the IsDefault constructors.
        /// </summary>
        public GridCustomization[] GridCustomizationProp { get; set; }

        /// <summary>
        /// True only after OK. Cancel sets it to false, and closing any other way leaves it
        /// unchanged.
        /// </summary>
        public bool DialogResultSave {get;set; }

        #endregion

        /// <summary>
        /// Stores the typed precision in the selected tag, under the same rules as the width box.
        /// GetFieldCustomize later replaces a 0, and for most currency fields any non-positive
        /// value, with a default.
        /// </summary>
        private void txtColPrecision_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lbColumnsList.SelectedItem != null && txtColPrecision.Text.Length > 0)
                {
                    ((lbColumnsList.SelectedItem as FChkListBoxItem).Tag as LBITag).Precision = Convert.ToInt16(txtColPrecision.Text);
                }
                else if (lbColumnsList.SelectedItem == null)
                {
                    MessageBox.Show("Select the column first");
                }
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message);
            }
        }

        /// <summary>
        /// Per-item settings attached to each list item's Tag. The handlers edit it in place, and
        /// GetFieldCustomize copies it into the returned array.
        /// </summary>
        public class LBITag
        {
            public string FieldName { get; set; }
            public string HeaderText { get; set; }
            /// <summary>
            /// Column width; 0 for items appended from server fields until the user types one.
            /// </summary>
            public Int32 Width { get; set; }
            public Int32 ColumnIndex { get; set; }
            public Int32 Allignment { get; set; } 
            public Int32 FieldId { get; set; }
            /// <summary>
            /// Number of decimals; 0 for appended server fields until edited.
            /// </summary>
            public Int32 Precision { get; set; }
        }
    }
}
