/*
 * A WPF popup for adjusting bills against a ledger: it gathers the pending-bill lookup criteria,
 * the breakup-by-tag rows and any references already adjusted, then sets up which adjustment mode,
 * tabs and on-account boxes the user sees. The long constructor stores the caller's arguments
 * first, normalises the breakup rows in place, fills the BillFilter, and only then calls
 * InitializeComponent. After that it sets controls that depend on the currency mode, the reference
 * type and the voucher type. Later code reads the cached settings kept in fields, such as the two
 * currencies, the filter and the grid column positions. The results go back through AdjustedBills,
 * MaintainInInvoiceCurrency and the rounded amount properties.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Documents;

using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Security.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;

using FControls;


namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FPopupWindow, IComponentConnector
    {
        #region Variable Declaration...

        /// <summary>
        /// Unrounded adjustment amount in the transaction currency; callers read it only through
        /// dAmount.
        /// </summary>
        decimal m_dAmount = 0;
        public decimal dAmount
        {
            get
            {
                // Rounds with the transaction currency's round-off, rounding type and decimal
                // count. The constructor fills these from its arguments and a server lookup, so
                // reading dAmount before construction ends uses whatever defaults LocalCurrency
                // holds.
                return DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(m_dAmount, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);
            }
        }

        decimal m_dBaseAmount = 0;
        public decimal dBaseAmount
        {
            get
            {
                // Uses the overload without currency settings, so the base amount is not rounded
                // with the transaction currency's rules.
                return DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(m_dBaseAmount);
            }
        }

        /// <summary>
        /// Set from the caller's bBeforeAmount flag.
        /// </summary>
        bool m_bBeforeAmount = false;
        int iMinimumInstallments;

        /// <summary>
        /// Filled only for fixed-asset rows when the local-currency preference is on; otherwise it
        /// stays a new, empty instance.
        /// </summary>
        LocalCurrency m_LocalCurrency = new LocalCurrency();
        /// <summary>
        /// Holds the decimal count, symbol, rounding rules and rate that dAmount and the
        /// transaction-currency text boxes use.
        /// </summary>
        LocalCurrency m_TransactionCurrency = new LocalCurrency();
        bool m_bTagChanged = false;

        /// <summary>
        /// Lookup criteria for pending bills: customer, header, dates, voucher type, currencies and
        /// rates, all set in the constructor.
        /// </summary>
        BillFilter m_objBillFilter = new BillFilter();
        List<Installments> m_lstInstallmentsRef = new List<Installments>();
        List<BillAdjustment> m_lstPendingBills = new List<BillAdjustment>();
        List<IdNamePair> lstCurrencys = new List<IdNamePair>();
        List<IdNamePair> lstAccount = new List<IdNamePair>();
        List<IdNamePair> lstProducts = new List<IdNamePair>();
        List<IdNamePair> lstTags = new List<IdNamePair>();

        /// <summary>
        /// The BillAdjustment arrays share their naming, but only m_arrBreakupByTag and
        /// m_arrAdjustedReferences are assigned here, and both come from the constructor.
        /// </summary>
        BillAdjustment[] m_arrPendingBills;
        BillAdjustment[] m_arrBreakupByTag;
        BillAdjustment[] m_arrAdjustedReferences;
        BillAdjustment[] m_arrInstallments;
        BillAdjustment[] m_arrAdjustedBills;

        ReferenceType m_objReferenceType;
        /// <summary>
        /// -1 is the value the constructor restores for a New reference.
        /// </summary>
        int m_iPickAmountControl = -1;

        decimal m_dMisAdjAmount = 0;
        decimal m_dMisAdjAmountTranCurr = 0;
        decimal m_dCurrCellValue = 0;
        bool m_bHideSave = false;

        int m_iAgainstRefMasterTypeId;
        int m_iNewRefMasterTypeId;

        /// <summary>
        /// Both grids are created with the window and placed into their containers at the end of
        /// the constructor, which starts them hidden.
        /// </summary>
        RGrid grdAdjustedGrid = new RGrid();
        RGrid grdMisAdjustedGrid = new RGrid();

        bool m_bEnterNarration = false;

        bool bMaintainInInvoiceCurrency;

        long m_iInvoiceDate = 0;

        bool m_bAccountNewRef = false;
        bool m_bProductNewRef = false;
        bool m_bAccountAgainstRef = false;
        bool m_bProductAgainstRef = false;

        string m_strNewRefTagName;
        string m_strAgainstRefTagName;

        bool m_bPositiveAmount = false;
        int m_iHeaderId = 0;
        int m_iColIndex = 0;

        bool bChangeIndex;
        int iChangeIndexCount = 0;
        bool m_RemoveDiscountColumn = true;
        int m_iFATagId = 0;
        bool bUseLocalCurrency = false;
        int iLocalCurrencyId = 0;
        int iFATag = 0;
        VTTYPE m_iVTType;
        AccountTypes m_iAccountTypes;
        string m_sNarration;
        AdjustedVouchers[] arrAdjustedVouchers;
        int iAdjustBillsPreviousIndex;
        int m_iPrecision = 0;
        int m_iLocalPrecision = 0;
        bool bApplyDiscountForPartialPayment = true;
        bool m_bBaseCurrencyOnly = false;
        /// <summary>
        /// Column positions in fgAdjustment, cached by GetColumnIndex; each stays 0 until that
        /// method runs.
        /// </summary>
        int m_mAAIDBaseCurrencyIndex = 0;
        int m_mAAIDInvoiceCurrencyIndex = 0;
        int m_mAAIDLocalCurrencyIndex = 0;
        int m_mAAdIDBaseCurrencyIndex = 0;
        int m_mAAdIDInvoiceCurrencyIndex = 0;
        int m_mAAdIDLocalCurrencyIndex = 0;
        int m_mNativeCurrencyIndex = 0;
        int m_dDiscountAmountIndex = 0;
        int m_dDiscountAmountTCIndex = 0;
        int m_mExchangeDifferenceIndex = 0;
        int m_mLocalExchangeDiffIndex = 0;
        int m_colSelectIndex = 0;
        int iPreviousFrequency = 0;
        bool bDirectConversion = false;

        bool m_bInvType;
        double m_dGeneralRoundOff = 0;
        byte m_iRoundingType = 0;
        bool m_bExchRateChanged = false;
        bool bSelectAllClicked = false;

        #endregion

        #region Constructor

        public wndAdjustmentByBill()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Most arguments are stored as they arrive. The first element of objBreakupByTag is read
        /// many times, so the array must be non-null and non-empty. Otherwise the exception is
        /// caught below, its message is shown, and the window is left partly set up.
        /// </summary>
        public wndAdjustmentByBill(long iInvoiceDate, BillAdjustment[] objBreakupByTag, BillAdjustment[] objAdjustedReferences, ReferenceType ReferenceType, bool bInvType, int iCustomerId, bool bPositiveAmount, int iHeaderId, int iDate, int iFATagId, VTTYPE iVTType, AccountTypes iAccountTypes, string sNarration, string strCustomer, double dGeneralRoundOff, byte iRoundingType, bool bHideSave = false, bool bBeforeAmount = false, bool bExchRateChanged = false)
        {
            try
            {
                m_bExchRateChanged = bExchRateChanged;
                m_bBeforeAmount = bBeforeAmount;
                // Read once here; the preference value is converted to a bool.
                bApplyDiscountForPartialPayment = System.Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.TransGlobal, (int)TranGlobalPref.ApplyDiscountForPartialPayment));
                m_bHideSave = bHideSave;
                m_dGeneralRoundOff = dGeneralRoundOff;
                m_iRoundingType = iRoundingType;
                // These rights later decide whether the on-account boxes are enabled.
                TransactionRights objTransRights = (TransactionRights)Application.Current.Properties["TransRights"];

                // All breakup rows take the first row's due date. For example, rows due on days 10
                // and 20 both end up due on day 10. Rows with currency 0 take the default
                // currency. The caller's array is changed in place, since it is the same array
                // later stored in m_arrBreakupByTag.
                int ibActualDueDate = objBreakupByTag[0].dDueDate;
                for (int i = 0; i < objBreakupByTag.Length; i++)
                {
                    if (objBreakupByTag[i].iCurrencyId == 0)
                        objBreakupByTag[i].iCurrencyId = GlobalPref.DefaultCurrency.CurrencyId;

                    objBreakupByTag[i].dDueDate = ibActualDueDate;
                }

                m_sNarration = sNarration;

                m_iVTType = iVTType;
                m_bInvType = bInvType;
                m_iAccountTypes = iAccountTypes;
                m_iHeaderId = iHeaderId;
                m_bPositiveAmount = bPositiveAmount;
                m_objBillFilter.iCustomerId = iCustomerId;
                m_objBillFilter.iHeaderId = m_iHeaderId;
                m_objBillFilter.DefaultCurrency = GlobalPref.DefaultCurrency;
                m_objBillFilter.iInvoiceDate = iInvoiceDate;
                m_objBillFilter.iDate = iDate;
                m_objBillFilter.VoucherType = m_iVTType;

                m_iInvoiceDate = iInvoiceDate;

                m_objBillFilter.iBodyId = objBreakupByTag[0].iBodyId;
                // Falls back to the default currency when the first row's currency is 0, matching
                // the loop above.
                m_objBillFilter.iCurrencyId = (objBreakupByTag[0].iCurrencyId == 0) ? GlobalPref.DefaultCurrency.CurrencyId : objBreakupByTag[0].iCurrencyId;
                m_objBillFilter.dRate = objBreakupByTag[0].mBAIDConversionRate;
                // The base currency comes from the inventory preferences, not from the breakup
                // rows.
                m_objBillFilter.iBaseCurrencyId = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)InventoryPref.BaseCurrency);
                m_objReferenceType = ReferenceType;
                m_arrBreakupByTag = objBreakupByTag;
                m_arrAdjustedReferences = objAdjustedReferences;

                // Runs after the fields are set and before any named control is touched, because
                // the controls used below exist only after this call.
                InitializeComponent();


                if (m_bHideSave)
                    btnOk.Visibility = Visibility.Collapsed;

                AssignARAPTag(true);
                // When amounts are not kept in the invoice currency, the filter's rate is forced
                // to 1 in place of the first row's conversion rate. This check runs after
                // AssignARAPTag(true).
                if (!bMaintainInInvoiceCurrency)
                    m_objBillFilter.dRate = Decimal.One;

                // An empty name with a positive id triggers a server call for the ledger name, so
                // the header always shows some text.
                if (iCustomerId > 0 && strCustomer == "")
                    strCustomer = GlobalPref.CallServeRequest(new object[] { TransMethods.GetLedgerName, iCustomerId }).ReturnData.ToString();

                tbCustomerValue.Text = strCustomer;
                // RadioButton_Checked is detached while "All" is checked by code, so its handler
                // does not run during setup, and is then attached again. The handler for
                // cmbAgainstReferences is attached before the branches below check it, so it can
                // run while the constructor is still going.
                cmbItemAll.Checked -= new System.Windows.RoutedEventHandler(RadioButton_Checked);
                cmbItemDueBills.Checked -= new System.Windows.RoutedEventHandler(RadioButton_Checked);
                cmbItemOverDueBills.Checked -= new System.Windows.RoutedEventHandler(RadioButton_Checked);
                cmbItemAll.IsChecked = true;
                cmbItemAll.Checked += new System.Windows.RoutedEventHandler(RadioButton_Checked);
                cmbItemDueBills.Checked += new System.Windows.RoutedEventHandler(RadioButton_Checked);
                cmbItemOverDueBills.Checked += new System.Windows.RoutedEventHandler(RadioButton_Checked);
                cmbAgainstReferences.Checked += new System.Windows.RoutedEventHandler(RadioButton_Checked_1);

                dtDueDate.Date = objBreakupByTag[0].dDueDate;

                // Only one on-account box can be edited: the transaction-currency box in
                // invoice-currency mode, else the base box. Even that one is enabled only if the
                // rights allow on-account entries.
                if (bMaintainInInvoiceCurrency)
                {
                    txtOnAccount.IsEnabled = false;
                    txtOnAccountTranCurr.IsEnabled = objTransRights.AllowOnAccount;
                }
                else
                {
                    txtOnAccountTranCurr.IsEnabled = false;
                    txtOnAccount.IsEnabled = objTransRights.AllowOnAccount;
                }
                bool bPositiveBills = false;
                // For invoice types, one adjusted reference with iRefType 2 is enough to pick
                // Against References. Otherwise a PaymentTerm of 0 picks Advance Adjustments (Tag
                // and previous index 1), and any other term picks Against References (0). In both
                // of those cases the on-account boxes are disabled.
                if (m_bInvType)
                {
                    if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length > 0)
                    {
                        for (int i = 0; i<m_arrAdjustedReferences.Length; i++)
                        {
                            if (m_arrAdjustedReferences[i].iRefType == 2)
                            {
                                bPositiveBills = true;
                            }
                        }
                    }
                    if (bPositiveBills)
                    {
                        cmbAgainstReferences.IsChecked = true;
                        cboAdjustBills.Tag = 0;
                        iAdjustBillsPreviousIndex = 0;
                    }
                    else
                    {
                        if (objBreakupByTag[0].PaymentTerm == 0)
                        {
                            cboAdjustBills.Tag = 1;
                            iAdjustBillsPreviousIndex = 1;
                            cmbAdvanceAdjustments.IsChecked = true;
                        }
                        else
                        { 
                            iChangeIndexCount = 0;
                            cmbAgainstReferences.IsChecked = true;
                            cboAdjustBills.Tag = 0;
                            iAdjustBillsPreviousIndex = 0;
                        }
                        txtOnAccount.IsEnabled = false;
                        txtOnAccountTranCurr.IsEnabled = false;
                    }
                }
                else
                {
                    // Other types always start on Against References. For the listed credit,
                    // debit, return and currency-note voucher types, on-account entry is disabled
                    // unless the reference type is NonTrackable.
                    cmbAgainstReferences.IsChecked = true;
                    cboAdjustBills.Tag = 0;
                    iAdjustBillsPreviousIndex = 0;
                    if (m_iVTType == VTTYPE.VTYPE_CREDITVOUCHER || m_iVTType == VTTYPE.VTYPE_SALES_RETURN || m_iVTType == VTTYPE.VTYPE_PURCHASE_RETURN || m_iVTType == VTTYPE.VTYPE_DEBITVOUCHER || m_iVTType == VTTYPE.VTYPE_CURRENCYNOTE)
                    {
                        if (m_objReferenceType != ReferenceType.NonTrackable)
                        {
                            txtOnAccount.IsEnabled = false;
                            txtOnAccountTranCurr.IsEnabled = false;
                        }
                    }
                }

                // Text-box tags start as the string "0".
                txtNewref.Tag = "0";
                txtOnAccount.Tag = "0";

                txtNewrefTranCurr.Tag = "0";
                txtOnAccountTranCurr.Tag = "0";

                // The base-currency boxes use the general decimal precision. The
                // transaction-currency boxes get the currency's own decimal count further down.
                txtNewref.DecimalPrecision = DecimalPrecisionVal.GetDecimalPrescison();
                txtOnAccount.DecimalPrecision = DecimalPrecisionVal.GetDecimalPrescison();

                m_bEnterNarration = System.Convert.ToBoolean(global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.TransGlobal, (int)TranGlobalPref.EnterNarrationInPunchingBillReference));
                // A New reference shows the installment tab. Its department is taken from the AR
                // tag, else the AP tag, and is then locked. With neither tag, the department field
                // and its label are hidden. NewInstallments shows the tag breakup tab, and every
                // other type hides both tabs.
                if (m_objReferenceType == ReferenceType.New)
                {
                    tbBreakUpTagWise.Visibility = Visibility.Collapsed;
                    tbInstallment.Visibility = Visibility.Visible;

                    if (objBreakupByTag[0].iARTag > 0)
                    {
                        optDepartment.SelectedID = objBreakupByTag[0].iARTag;
                        optDepartment.IsEnabled = false;
                    }
                    else if (objBreakupByTag[0].iAPTag>0)
                    {
                        optDepartment.SelectedID = objBreakupByTag[0].iAPTag;
                        optDepartment.IsEnabled = false;
                    }
                    else
                    {
                        optDepartment.Visibility = Visibility.Hidden;
                        lblDepartment.Visibility = Visibility.Hidden;
                    }
                }
                else if (m_objReferenceType == ReferenceType.NewInstallments)
                {
                    tbBreakUpTagWise.Visibility = Visibility.Visible;
                    tbInstallment.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tbBreakUpTagWise.Visibility = Visibility.Collapsed;
                    tbInstallment.Visibility = Visibility.Collapsed;
                }

                // A New reference cannot be put on account, so the amount is zeroed and both boxes
                // are locked.
                if (m_objReferenceType == ReferenceType.New)
                {
                    txtOnAccount.Text = "0";
                    txtOnAccount.IsEnabled = false;
                    txtOnAccountTranCurr.IsEnabled = false;
                    m_iPickAmountControl = -1;
                }

                m_iFATagId = iFATagId;
                bUseLocalCurrency = System.Convert.ToBoolean(global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)InventoryPref.UseLocalCurrencyForFixedAssets));

                // Local-currency handling applies only to fixed-asset rows with the preference on.
                // The currency id comes from the preference, then from the first row, then from
                // the currency returned by the server. Rows without a local currency get that id.
                // A positive rate on the first row replaces the server rate before the filter
                // copies it.
                if (bUseLocalCurrency && m_iFATagId > 0)
                {
                    iLocalCurrencyId = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)InventoryPref.LocalCurrency);
                    iFATag = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Departments, (int)DepartmentPref.Business);
                    if (iLocalCurrencyId == 0)
                        iLocalCurrencyId = objBreakupByTag[0].iLocalCurrencyId;
                    Output bFlag = GlobalPref.CallServeRequest(new object[] { TransMethods.GetFATagLocalCurrencyRate, iFATag, m_iFATagId, iLocalCurrencyId, objBreakupByTag[0].iCurrencyId, iInvoiceDate });
                    m_LocalCurrency = (LocalCurrency)bFlag.ReturnData;
                    if (iLocalCurrencyId == 0)
                        iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                    for (int i = 0; i <objBreakupByTag.Length; i++)
                    {
                        if (objBreakupByTag[i].iLocalCurrencyId == 0)
                            objBreakupByTag[i].iLocalCurrencyId = iLocalCurrencyId;
                    }
                    m_LocalCurrency = (LocalCurrency)bFlag.ReturnData;
                    // Adds the local currency's symbol to the two caption texts.
                    tbAmtToAdjInLocalCurrency.Text = tbAmtToAdjInLocalCurrency.Text + " " + m_LocalCurrency.Symbol;
                    tbLocalConversionRate.Text = tbLocalConversionRate.Text + " " + m_LocalCurrency.Symbol;
                    if (objBreakupByTag[0].mBAIDLocalConversionRate > 0)
                        m_LocalCurrency.ExchangeRate = objBreakupByTag[0].mBAIDLocalConversionRate;
                    m_objBillFilter.iLocalCurrencyId = iLocalCurrencyId;
                    m_objBillFilter.dLocalRate = m_LocalCurrency.ExchangeRate;
                }
                // Decimals and symbol come from the invoice currency in invoice-currency mode,
                // otherwise from the default currency. CurrencyId is still set to the first row's
                // currency in both modes.
                Output bRes = GlobalPref.CallServeRequest(new object[] { TransMethods.GetCurrencyNoofDecimals, bMaintainInInvoiceCurrency ? objBreakupByTag[0].iCurrencyId : GlobalPref.DefaultCurrency.CurrencyId });
                m_TransactionCurrency.NoofDecimals = ((DefaultCurrency)bRes.ReturnData).NoofDecimals;
                m_TransactionCurrency.CurrencyId = objBreakupByTag[0].iCurrencyId;
                m_TransactionCurrency.GeneralRoundOff = (decimal)m_dGeneralRoundOff;
                m_TransactionCurrency.RoundingType = (RoundingType)m_iRoundingType;
                m_TransactionCurrency.Symbol = ((DefaultCurrency)bRes.ReturnData).Symbol;
                txtNewrefTranCurr.DecimalPrecision = m_TransactionCurrency.NoofDecimals;
                txtOnAccountTranCurr.DecimalPrecision = m_TransactionCurrency.NoofDecimals;
                // The exchange rate is replaced only when the first row has a rate above zero.
                if (objBreakupByTag[0].mBAIDConversionRate > 0)
                    m_TransactionCurrency.ExchangeRate = objBreakupByTag[0].mBAIDConversionRate;

                // Both grids stay hidden here; nothing in this constructor makes them visible.
                grdAdjustedGrid.Margin = new Thickness(0, 5, 2, 0);
                grdAlreadyAdj.Children.Add(grdAdjustedGrid);
                grdMisAdjustedGrid.Margin = new Thickness(0, 10, 2, 0);
                grdMiscAlreadyAdj.Children.Add(grdMisAdjustedGrid);
                grdAlreadyAdj.Visibility = Visibility.Collapsed;
                grdMiscAlreadyAdj.Visibility = Visibility.Collapsed;
            }
            catch (Exception exp)
            {
                // Any failure above stops setup at that point and only shows its message, so later
                // controls keep their XAML defaults.
                MessageBox.Show(exp.Message);
            }
        }

        #region Methods

        /// <summary>
        /// Looks up the fgAdjustment columns by name and caches their positions for later cell
        /// access. The values match the columns present at call time, so the method must run again
        /// if the grid's columns change.
        /// </summary>
        private void GetColumnIndex()
        {
            m_mAAIDBaseCurrencyIndex = fgAdjustment.GetColumnIndex("mAAIDBaseCurrency");
            m_mAAIDInvoiceCurrencyIndex = fgAdjustment.GetColumnIndex("mAAIDInvoiceCurrency");
            m_mAAIDLocalCurrencyIndex = fgAdjustment.GetColumnIndex("mAAIDLocalCurrency");
            m_mAAdIDBaseCurrencyIndex = fgAdjustment.GetColumnIndex("mAAdIDBaseCurrency");
            m_mAAdIDInvoiceCurrencyIndex = fgAdjustment.GetColumnIndex("mAAdIDInvoiceCurrency");
            m_mAAdIDLocalCurrencyIndex = fgAdjustment.GetColumnIndex("mAAdIDLocalCurrency");
            m_mNativeCurrencyIndex = fgAdjustment.GetColumnIndex("mNativeCurrency");
            m_dDiscountAmountIndex = fgAdjustment.GetColumnIndex("dDiscountAmount");
            m_dDiscountAmountTCIndex = fgAdjustment.GetColumnIndex("dDiscountAmountTC");
            m_mExchangeDifferenceIndex = fgAdjustment.GetColumnIndex("mExchangeDifference");
            m_mLocalExchangeDiffIndex = fgAdjustment.GetColumnIndex("mLocalExchangeDiff");
            m_colSelectIndex = fgAdjustment.GetColumnIndex("colSelect");
        }

        #endregion

        #endregion
        
        #region Properties

        /// <summary>
        /// Returns the stored array itself, so the caller and the window share the same
        /// BillAdjustment elements.
        /// </summary>
        public BillAdjustment[] AdjustedBills
        {
            get
            {
                return m_arrAdjustedBills;
            }
        }

        /// <summary>
        /// Exposes the currency mode that chose the on-account box, the filter rate and the decimal
        /// source in the constructor.
        /// </summary>
        public bool MaintainInInvoiceCurrency
        {
            get
            {
                return bMaintainInInvoiceCurrency;
            }
        }

        #endregion

    }   // Class End....

}   // Namespace End...
