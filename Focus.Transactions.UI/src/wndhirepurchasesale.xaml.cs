/*
 * Drives a popup dialog that records a hire purchase deal for one sales invoice. The deal has four
 * parts: the hire amount, an advance split across payment controls and optional external finance,
 * exchanged goods in a grid, and an installment schedule built from an interest setting and a
 * recurrence mode. Preferences decide which sections exist, and an invoice that already has a
 * header loads its saved deal through GetHpDetailsByHeaderId and SetData. Focus and selection
 * handlers feed CalculatePickAmount, which keeps the advance balance, and CalculateInterestRate,
 * which sets the installment amount and rebuilds the grid through FillInstallmentDetails and
 * FillInstallmentChequeNoInGrid. OK runs SaveHirePurchageSale, which gathers every section and the
 * queued deletion markers into one HPData; the caller reads it through the HPData property once
 * DialogResult is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using Focus.Common.DataStructs;
using FControls;

using Focus.Transactions.DataStructs;

using Focus.TranSettings.DataStructs;
using Focus.CoreMasters.DataStructs;


namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndHirePurchaseSale.xaml
    /// </summary>
    [System.Runtime.InteropServices.Guid("E5BB664A-218D-4D57-93F6-5E4FA5C3CBC2")]
    public partial class wndHirePurchaseSale : FPopupWindow
    {
        /// <summary>
        /// The saved deal for the header; it stays an empty object for a new sale.
        /// </summary>
        HPData m_objHpDetails = new HPData();
        /// <summary>
        /// Zero means a new deal. Any other value makes the installment fill keep ids and BRS flags
        /// from the grid.
        /// </summary>
        int m_iHirePurchaseId = 0;
        /// <summary>
        /// Deletion markers collected while editing; they are sent with the save.
        /// </summary>
        List<HPMarkDeleted> m_lstExchangeDeleted = new List<HPMarkDeleted>();
        /// <summary>
        /// ucCtrl_OnDeletePaymentMethodClick fills this list when a payment that was already saved
        /// is removed. Each marker carries the transaction id, voucher number and voucher type.
        /// SaveHirePurchageSale attaches the whole list as DeletedDownpaymentDetails on every
        /// attempt that gets that far, so markers queued before a failed attempt are still sent on
        /// the next one.
        /// </summary>
        List<HPMarkDeleted> m_lstDownPaymentDeleted = new List<HPMarkDeleted>();
        /// <summary>
        /// GetInstallmentDeletedRows fills this list when the installment count shrinks on an
        /// invoice that already has a header. SaveHirePurchageSale attaches it as
        /// DeletedInstalmentDetails only when it holds at least one marker; otherwise that field of
        /// the result keeps its default.
        /// </summary>
        List<HPMarkDeleted> m_lstInstallmentDeleted = new List<HPMarkDeleted>();
        List<HPMarkDeleted> m_lstExternalFinanceDeleted = new List<HPMarkDeleted>();
        /// <summary>
        /// The number of reconciled installments in the loaded deal, used as the lower bound for
        /// the installment count.
        /// </summary>
        int m_iBrsCompletdCount = 0;
        /// <summary>
        /// Voucher type ids from preferences; zero disables the matching section.
        /// </summary>
        int m_iCashReceipt = 0;
        int m_iCardReceipt = 0;
        int m_iChequeReceipt = 0;
        int m_iGiftCardReceipt = 0;
        int m_iGifCouponReceipt = 0;
        int m_iExternalFinance = 0;
        int m_iExchangeDetails = 0;
        int m_iIntrestDetails = 0;
        /// <summary>
        /// The invoice constructor hands this in, and SaveHirePurchageSale copies it unchanged into
        /// HPData.iTagId. Nothing else in the dialog reads it.
        /// </summary>
        int m_iTagId=0;
        /// <summary>
        /// Gift card and gift coupon account ids from preferences. Unlike the voucher type ids
        /// above, a zero here switches nothing off; both are only copied into the saved HPData.
        /// </summary>
        int m_iGiftCardAccount = 0;
        int m_iGiftCouponAccount = 0;
        /// <summary>
        /// The header height stored by the view toggle so it can be restored.
        /// </summary>
        double m_dheight = 0;
        /// <summary>
        /// The status message and code from the last GetHpDetailsByHeaderId call.
        /// SaveHirePurchageSale sets the code to 1 at the start of every attempt, before any check
        /// runs.
        /// </summary>
        string m_strErrorMsg = string.Empty;
        int m_iErrorNo = 0;
        /// <summary>
        /// The invoice header id. A value above zero makes the invoice constructor load the saved
        /// deal, and lets GetInstallmentDeletedRows queue rows removed by a smaller count. A new
        /// invoice passes 0 and skips both.
        /// </summary>
        int m_iHeaderId = 0;
        /// <summary>
        /// The customer account of the invoice, copied into HPData.CustomerId on save.
        /// </summary>
        int m_iCustomerAcctId=0;
        /// <summary>
        /// The invoice date in the numeric date form the pickers use. It seeds the starting date of
        /// the first installment and is passed to every payment control this class creates.
        /// </summary>
        int m_iDate = 0;
        /// <summary>
        /// The invoice date as a long. It is the upper bound on iEffectiveDate in the currency
        /// exchange filters built for generated option controls and grid columns, and each payment
        /// control receives it too.
        /// </summary>
        long m_iInvoiceDate =0;
        /// <summary>
        /// The invoice currency id. It preselects generated currency options, fills any Currency
        /// column of the installment grid, is passed to each payment control and is copied into
        /// HPData.iCurrencyId.
        /// </summary>
        int m_iCurrencyId = 0;
        /// <summary>
        /// The invoice number. It is handed to each payment control and written into a generated
        /// sInvoiceNo text field of the external finance group, which is then disabled and hidden.
        /// </summary>
        string m_sInvoiceNo = "";
        /// <summary>
        /// The cached advance. CalculatePickAmount reads this, not the text box.
        /// </summary>
        decimal m_dAdvanceAmount = 0;
        /// <summary>
        /// The absolute hire amount of the invoice. txtAdvance_LostFocus refreshes it from
        /// txtHireAmount. SetData writes only the box, so after a load this field keeps the
        /// constructor's value until the advance box loses focus.
        /// </summary>
        decimal m_dHireAmount = 0;
        /// <summary>
        /// Shared by the three field builders, so it holds the fields fetched last.
        /// </summary>
        VWVoucherFields[] m_arrEFVWVoucherFields;

        /// <summary>
        /// Layout cursor for extra external finance fields. Row 2 is the last fixed row and its
        /// right half is still free.
        /// </summary>
        int m_iColEHP = 0;
        int m_iRowEHP = 2;

        /// <summary>
        /// The result handed out through HPData.
        /// </summary>
        HPData m_HPHeader = new HPData();

        /// <summary>
        /// Without invoice data, only preferences are applied. Dates, currency, invoice number and
        /// amounts keep their zero or empty defaults, so any currency filter or invoice field built
        /// by LoadPrefrences uses those defaults.
        /// </summary>
        public wndHirePurchaseSale()
        {
            // InitializeComponent must run before LoadPrefrences, because that method reads and
            // disables named controls such as ucCtrl, expHPExternal and the tab headers, and these
            // exist only once the XAML is loaded.
            this.InitializeComponent();
            LoadPrefrences();
        }

        /// <summary>
        /// Reads the hire purchase voucher type ids from preferences. A zero id switches its
        /// section off. All five receipt ids at zero disable the payment control, and a zero
        /// external finance, exchange or interest id disables that part instead of building its
        /// fields.
        /// </summary>
        void LoadPrefrences()
        {
            try
            {
                // Each id is read the same way: the HirePurchase preference category with its own
                // HirePurchasePref key, converted to int. If one value cannot be converted, the
                // ids after it stay 0 and the catch below skips every enable, disable and build
                // step that follows.
                m_iCashReceipt = global::System.Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.HirePurchase, (int)global::Focus.TranSettings.DataStructs.HirePurchasePref.dwHpPrcashReceiptId));
                m_iCardReceipt = global::System.Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.HirePurchase, (int)global::Focus.TranSettings.DataStructs.HirePurchasePref.dwHpPrCardReceiptId));
                m_iChequeReceipt = global::System.Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.HirePurchase, (int)global::Focus.TranSettings.DataStructs.HirePurchasePref.dwHpPrChequeReceiptId));
                m_iGiftCardReceipt = global::System.Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.HirePurchase, (int)global::Focus.TranSettings.DataStructs.HirePurchasePref.dwHpPrGiftCardReceiptId));
                m_iGifCouponReceipt = global::System.Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.HirePurchase, (int)global::Focus.TranSettings.DataStructs.HirePurchasePref.dwHpPrGifCouponReceiptId));
                m_iExternalFinance = global::System.Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.HirePurchase, (int)global::Focus.TranSettings.DataStructs.HirePurchasePref.dwHpPrExternalFinance));
                m_iExchangeDetails = global::System.Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.HirePurchase, (int)global::Focus.TranSettings.DataStructs.HirePurchasePref.dwHpPrExchangeDetails));
                m_iIntrestDetails = global::System.Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.HirePurchase, (int)global::Focus.TranSettings.DataStructs.HirePurchasePref.dwHpPrIntrestDetails));
                // The two account ids use the same read pattern but are not tested afterwards, so
                // a zero account switches no section off.
                m_iGiftCardAccount = global::System.Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.HirePurchase, (int)global::Focus.TranSettings.DataStructs.HirePurchasePref.dwHpPrGiftCardGAccount));
                m_iGiftCouponAccount = global::System.Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.HirePurchase, (int)global::Focus.TranSettings.DataStructs.HirePurchasePref.dwHpPrGiftCouponGAccount));

                // The payment control stays enabled as long as any one of the five receipt voucher
                // types is configured. All five at zero disable it, so the user cannot allocate
                // the advance.
                if (m_iCashReceipt == 0 && m_iCardReceipt == 0 && m_iChequeReceipt == 0 && m_iGiftCardReceipt == 0 && m_iGifCouponReceipt == 0)
                {
                    ucCtrl.IsEnabled = false;
                }
                // External finance, exchange and interest each depend on one id. A zero id
                // disables the header of that section so the user cannot open it, and skips
                // building its fields. A non-zero id builds the section's fields from that voucher
                // type.
                if (m_iExternalFinance == 0)
                {
                    expHPExternal.IsEnabled = false;
                }
                else
                {
                    // Each of the three builders below overwrites m_arrEFVWVoucherFields, so
                    // afterwards it holds the fields of the last enabled section in this order.
                    CreateExtraFields();
                }
                if (m_iExchangeDetails == 0)
                {
                    tiHPExchangeDetHead.IsEnabled = false;
                }
                else
                {
                    // Builds the six fixed exchange columns, adds the extra fields of the exchange
                    // voucher type and binds a square block of empty rows.
                    CreatingExchangeDetailsGrid();
                }
                if (m_iIntrestDetails == 0)
                {
                    tiInstallmentHead.IsEnabled = false;
                }
                else
                {
                    // Builds the eleven fixed installment columns and then adds the extra fields
                    // of the interest voucher type after them.
                    CreatingInstallmentDetailsGrid();
                }
            }
            catch (Exception objException)
            {
                // A failure here leaves whatever sections were already built, and the dialog still
                // opens.
                MessageBox.Show(objException.Message);
            }
        }

        /// <summary>
        /// Holds the result of the last successful save, read by the caller after DialogResult is
        /// true.
        /// </summary>
        public HPData HPData
        {
            get
            {
                return m_HPHeader;
            }
            set
            {
                value = m_HPHeader;
            }
        }


        /// <summary>
        /// Builds the dialog for one invoice. The hire amount is stored as its absolute value and
        /// is also the starting installment basic. Both boxes are read-only, so the basic changes
        /// only through the advance, exchange and tab handlers.
        /// </summary>
        public wndHirePurchaseSale(int iHeaderId, decimal dHireAmount, int iCustomerAcctId, int iDate, string sInvoiceNo,long iInvoiceDate, int iCurrencyId, int iTagId)
        {
            try
            {
                this.InitializeComponent();
                // LoadPrefrences builds the grids and extra fields before the fields below are
                // assigned. So anything it formats from m_iInvoiceDate, m_iCurrencyId or
                // m_sInvoiceNo sees their initial values.
                LoadPrefrences();
                m_sInvoiceNo = sInvoiceNo;
                Title = "Hire Purchase";
                m_iDate = iDate;
                m_iInvoiceDate = iInvoiceDate;
                // The invoice date becomes the default starting date of the first installment and
                // the date of the placeholder payment control in the layout. A saved deal later
                // replaces the starting date with its own in SetData.
                fdpStartingDt.Date = m_iDate;
                ucCtrl.Date = m_iDate;
                m_iCurrencyId = iCurrencyId;
                
                m_iTagId = iTagId;
                m_iHeaderId = iHeaderId;

                // Both -50000 and 50000 give a hire of 50000, so the balance arithmetic in the
                // handlers never works with a negative hire.
                m_dHireAmount = System.Math.Abs(dHireAmount);
                txtHireAmount.Text = m_dHireAmount.ToString();
                txtInstallmenBasic.Text = m_dHireAmount.ToString();
                txtHireAmount.IsReadOnly = true;
                txtInstallmenBasic.IsReadOnly = true;

                // The advance starts as the text 0, so CalculatePickAmount and the handlers always
                // find something to parse. m_dAdvanceAmount stays 0 until txtAdvance loses focus
                // or the installment tab is entered.
                txtAdvance.Text = "0";
                m_iCustomerAcctId = iCustomerAcctId;
                
                // An existing header loads the saved deal, which overwrites the amounts set above
                // and sets m_iHirePurchaseId.
                if (iHeaderId > 0)
                {
                    // Loads the deal and fills every tab through SetData. If the server call
                    // fails, that method shows the message and the new-deal values set above stay
                    // in place.
                    GetHpDetailsByHeaderId();
                }

                // The handler is detached while Months is preselected so that
                // CalculateInterestRate does not run yet; with an empty rate it would show the
                // enter-rate message on opening. txtNoDays is visible from the start, which
                // already matches Months.
                CmbDatetype.SelectionChanged -= new SelectionChangedEventHandler(CmbDatetype_SelectionChanged);
                CmbDatetype.SelectedIndex = 3;
                CmbDatetype.SelectionChanged+=new SelectionChangedEventHandler(CmbDatetype_SelectionChanged);
            }
            catch (Exception objException)
            {
                // Any failure above is shown, but the window still opens with the fields assigned
                // up to the failing line.
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region Events
        /// <summary>
        /// DialogResult is set only after a successful save, so a failed check keeps the dialog
        /// open.
        /// </summary>
        private void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if( SaveHirePurchageSale())
                DialogResult = true;
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Cancel closes without touching m_HPHeader. HPData therefore keeps whatever the last
            // successful save stored, or the empty object if the dialog was never saved.
            DialogResult = false;
        }

        private void chkExternalFinance_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The group's enabled state follows the box only after a user click. When a saved deal
            // ticks the box from code, the group keeps the state it already had.
            grpExternalPurchase.IsEnabled = (chkExternalFinance.IsChecked == true) ? true : false;
        }

        /// <summary>
        /// The principal and interest columns (indexes 2 and 3) become read-only in both cases.
        /// Checking the box clears the grid for manual entry. Unchecking enables Go and rebuilds
        /// the rows with the cheque prompt.
        /// </summary>
        private void chkDoNotAutoFill_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Columns 2 and 3 are principal and interest in the fixed order of
                // CreatingInstallmentDetailsGrid. Inserting a column ahead of them would lock the
                // wrong cells here.
                grdInstallment.Columns[2].ReadOnly = true;
                grdInstallment.Columns[3].ReadOnly = true;
                if (chkDoNotAutoFill.IsChecked == true)
                {
                    // Checking the box drops every row, including saved transaction ids and BRS
                    // flags still shown in the grid, so the user enters the rows by hand from here
                    // on.
                    grdInstallment.Clear();
                }
                else
                {
                    btnGo.IsEnabled = true;
                    // Passing true means an empty cheque number ends in the enter-cheque prompt
                    // once the rows are rebuilt.
                    FillInstallmentDetails(true);
                }
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnGo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is rebuilt unless IsvalidDataInstallment passes. Each failed check has
                // already shown its own message, so this handler adds none.
                if (IsvalidDataInstallment())
                {
                    FillInstallmentDetails(true);
                }
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Error);
                // Index 2 is the installment tab; switching to it shows the user the part of the
                // dialog where the failing input sits.
                tabHirePurchase.SelectedIndex = 2;
            }
        }

        /// <summary>
        /// Rebuilds every installment row from the header fields. Principal and interest are split
        /// evenly: basic 12000 and interest 120 over 12 rows give 1000 and 10 per row, each with
        /// EMI 1010. For a new deal (m_iHirePurchaseId 0) every other cell gets a default for its
        /// column type. For a loaded deal those cells are copied from the current grid row j.
        /// </summary>
        void FillInstallmentDetails(bool bIsGo)
        {
            int iNoofInstallments = 1;

            try
            {
                
                // Convert.ToInt16 limits the count to 32767. A blank box means one row.
                if (!string.IsNullOrEmpty(txtNoInstallment.Text))
                    iNoofInstallments = Convert.ToInt16(txtNoInstallment.Text);

                // This runs before the rows are rebuilt, so rows beyond the new count are queued
                // for deletion while their ids are still in the grid.
                GetInstallmentDeletedRows(iNoofInstallments);


                // Values are added with Insert(i, ...), so each column must add exactly one value
                // in column order. If a branch adds nothing, Count stays below the next i and
                // List.Insert throws ArgumentOutOfRangeException, which the catch below reports.
                List<object> objInstallmentDetails = new List<object>();
                // Collects one object array per installment. The array of arrays becomes the
                // grid's ArrayDataSource, so position i of each array feeds column i.
                List<object[]> objInstallmentcoll = new List<object[]>();
                // j is the index of the row being built. For a loaded deal it is also the row of
                // the current grid whose ids and flags are copied. The old rows stay readable
                // until the new source is bound below, because it is assembled apart from the
                // grid.
                for (int j = 0; j < iNoofInstallments; j++)
                {
                    objInstallmentDetails = new List<object>();
                    // The columns come from the grid itself, so extra voucher field columns added
                    // by CreateGridBodyFields are filled too, through the type-based branches
                    // further down.
                    for (int i = 0; i < grdInstallment.Columns.Count; i++)
                    {
                        // Fixed column names are matched first and only then does the column
                        // DataType decide. A named fixed column therefore never reaches the type
                        // defaults, whatever its DataType.
                        string strColumnsName = grdInstallment.Columns[i].Name;
                        if (string.Compare(strColumnsName, "iInstallmentDate") == 0)
                        {
                            // The whole date list is recomputed for each row that needs it. It
                            // holds one entry per installment, so lstDate[j] lines up with row j.
                            // With mode --Select-- the list is empty and nothing is added.
                            List<int> lstDate = AddDatesToIntList();
                            if (lstDate.Count > 0)
                                objInstallmentDetails.Insert(i, lstDate[j]);
                        }
                        else if (string.Compare(strColumnsName, "Currency") == 0)
                        {
                            // A Currency column, when the voucher type adds one, always takes the
                            // invoice currency, for new and loaded deals alike.
                            objInstallmentDetails.Insert(i, m_iCurrencyId);
                        }
                        else if (string.Compare(strColumnsName, "dTotalEmi") == 0)
                        {
                            if (txtInstallmentAmt.Text.Trim().Length == 0)
                                txtInstallmentAmt.Text = "0";
                            // The EMI cell takes the header installment amount unchanged; unlike
                            // principal and interest it is not divided by the count. With an
                            // amount of 1010, every row shows 1010.
                            objInstallmentDetails.Insert(i, Convert.ToDecimal(txtInstallmentAmt.Text));
                        }
                        else if (string.Compare(strColumnsName, "dPrincipleAmount") == 0)
                        {
                            if (txtInstallmenBasic.Text.Trim().Length == 0)
                                txtInstallmenBasic.Text = "0";
                            // A split that does not divide evenly keeps full decimal precision, so
                            // 10000 over 3 rows gives 3333.3333… in each. The column's Precision
                            // is the number of decimals of the default currency.
                            objInstallmentDetails.Insert(i, Convert.ToDecimal(txtInstallmenBasic.Text) / iNoofInstallments);
                        }
                        else if (string.Compare(strColumnsName, "dInterestAmount") == 0)
                        {
                            if (txtInterestAmount.Text.Trim().Length == 0)
                                txtInterestAmount.Text = "0";
                            // Interest is split the same way: 120 over 12 rows gives 10 per row.
                            // Both of these cells are rebuilt from the header even for a loaded
                            // deal, so amounts typed into the grid are replaced.
                            objInstallmentDetails.Insert(i, Convert.ToDecimal(txtInterestAmount.Text) / iNoofInstallments);
                        }
                        else if (string.Compare(strColumnsName, "sChequeNo") == 0)
                        {
                            // A blank cheque number stores 0. Any other text must parse as Int64;
                            // otherwise the catch reports it and moves to the installment tab.
                            if (txtChequqNo.Text.Length == 0)
                                objInstallmentDetails.Insert(i, 0);
                            else
                                objInstallmentDetails.Insert(i, Convert.ToInt64(txtChequqNo.Text));
                        }
                        else if (string.Compare(strColumnsName, "sDrawnOn") == 0)
                        {
                            // The drawn-on text and the deposited-in account are copied from the
                            // header into every row, so a change in the header reaches all
                            // installments at the next rebuild.
                            objInstallmentDetails.Insert(i, optDrawnOn.Text);
                        }
                        else if (string.Compare(strColumnsName, "iDepositeIn") == 0)
                        {
                            objInstallmentDetails.Insert(i, optDepositedIn.SelectedID);
                        }
                        else if (string.Compare(strColumnsName, "bBrs") == 0)
                        {

                            if (m_iHirePurchaseId == 0)
                            {
                                // A new deal has no reconciled rows, so every BRS cell starts
                                // unchecked.
                                objInstallmentDetails.Insert(i, false);
                            }
                            else
                            {
                                // Only rows already present in the grid can be copied. A count
                                // above GridRows leaves the later rows with nothing to copy.
                                if (j < grdInstallment.GridRows)
                                {
                                    // Throughout this class, GetValue returning -1 is treated as
                                    // "no id for this cell", and the raw cell content is used
                                    // instead.
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        // GetValue gives the id behind the cell, which is what
                                        // lookup columns hold. The fallback below takes the plain
                                        // cell content for the other columns.
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j,i]);
                                    }
                                }
                            }
                        }
                        else if (string.Compare(strColumnsName, "iTransactionId") == 0)
                        {
                            if (m_iHirePurchaseId == 0)
                            {
                                // The rows of a new deal carry 0 as transaction id, since no saved
                                // transaction stands behind them yet.
                                objInstallmentDetails.Insert(i, 0);
                            }
                            else
                            {
                                if (j < grdInstallment.GridRows)
                                {
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j,i]);
                                    }
                                }
                            }
                        }
                        else if (string.Compare(strColumnsName, "iRef") == 0)
                        {
                            if (m_iHirePurchaseId == 0)
                            {
                                // The reference id likewise starts at 0 for a new deal. For a
                                // loaded deal it is copied, so the saved reference survives a
                                // rebuild.
                                objInstallmentDetails.Insert(i, 0);
                            }
                            else
                            {
                                if (j < grdInstallment.GridRows)
                                {
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j, i]);
                                    }
                                }
                            }

                        }
                        else if (string.Compare(strColumnsName, "MaturityDate") == 0)
                        {
                            // For a new deal, a MaturityDate column gets the same due date as
                            // iInstallmentDate in the same row. With mode --Select-- it gets no
                            // value at all, just like the date column.
                            if (m_iHirePurchaseId == 0)
                            {
                                List<int> lstDate = AddDatesToIntList();
                                if (lstDate.Count > 0)
                                    objInstallmentDetails.Insert(i, lstDate[j]);
                            }
                            else
                            {
                                if (j < grdInstallment.GridRows)
                                {
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j,i]);
                                    }
                                }
                            }
                        }
                        else if (grdInstallment.Columns[i].DataType == ColumnDataType.NumericDate)
                        {
                            if (m_iHirePurchaseId == 0)
                            {
                                // For new deals, extra date columns get today in the current
                                // calendar type; extra date-time columns get the current moment.
                                Date objDate = new Date();
                                objInstallmentDetails.Insert(i, objDate.GetToday(GlobalPref.CalType).Value);
                            }
                            else
                            {
                                if (j < grdInstallment.GridRows)
                                {
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j,i]);
                                    }
                                }
                            }
                        }
                        else if (grdInstallment.Columns[i].DataType == ColumnDataType.NumericFloat)
                        {
                            if (m_iHirePurchaseId == 0)
                            {
                                // For a new deal, extra decimal columns start at 0.00M.
                                objInstallmentDetails.Insert(i, 0.00M);
                            }
                            else
                            {
                                if (j < grdInstallment.GridRows)
                                {
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j,i]);
                                    }
                                }
                            }
                        }
                        else if (grdInstallment.Columns[i].DataType == ColumnDataType.NumericInt)
                        {

                            if (m_iHirePurchaseId == 0)
                            {
                                objInstallmentDetails.Insert(i, 0);
                            }
                            else
                            {
                                if (j < grdInstallment.GridRows)
                                {
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j,i]);
                                    }
                                }
                            }
                        }
                        else if (grdInstallment.Columns[i].DataType == ColumnDataType.NumericShort)
                        {
                            if (m_iHirePurchaseId == 0)
                            {
                                objInstallmentDetails.Insert(i, 0);
                            }
                            else
                            {
                                if (j < grdInstallment.GridRows)
                                {
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j,i]);
                                    }
                                }
                            }
                        }
                        else if (grdInstallment.Columns[i].DataType == ColumnDataType.NumericLong)
                        {
                            if (m_iHirePurchaseId == 0)
                            {
                                objInstallmentDetails.Insert(i, 0);
                            }
                            else
                            {
                                if (j < grdInstallment.GridRows)
                                {
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j,i]);
                                    }
                                }
                            }
                        }
                        else if (grdInstallment.Columns[i].DataType == ColumnDataType.NumericDouble)
                        {
                            if (m_iHirePurchaseId == 0)
                            {
                                objInstallmentDetails.Insert(i, 0);
                            }
                            else
                            {
                                if (j < grdInstallment.GridRows)
                                {
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j,i]);
                                    }
                                }
                            }
                        }
                        else if (grdInstallment.Columns[i].DataType == ColumnDataType.NumericByte)
                        {
                            if (m_iHirePurchaseId == 0)
                            {
                                // The cast stores a byte rather than an int, matching the
                                // NumericByte column type.
                                objInstallmentDetails.Insert(i, (byte)0);
                            }
                            else
                            {
                                if (j < grdInstallment.GridRows)
                                {
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j,i]);
                                    }
                                }
                            }
                        }
                        else if (grdInstallment.Columns[i].DataType == ColumnDataType.DateTimeType)
                        {
                            if (m_iHirePurchaseId == 0)
                            {
                                FDateTime objDate = new FDateTime();
                                // NowLong returns the current moment as a long in the configured
                                // calendar type.
                                objInstallmentDetails.Insert(i, objDate.NowLong(GlobalPref.CalType));
                            }
                            else
                            {
                                if (j < grdInstallment.GridRows)
                                {
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j,i]);
                                    }
                                }
                            }
                        }
                        else if (grdInstallment.Columns[i].DataType == ColumnDataType.CheckBoxType)
                        {
                            if (m_iHirePurchaseId == 0)
                            {
                                // For a new deal, extra checkbox columns start unchecked.
                                objInstallmentDetails.Insert(i, false);
                            }
                            else
                            {
                                if (j < grdInstallment.GridRows)
                                {
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j,i]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (m_iHirePurchaseId == 0)
                            {
                                // Any remaining column type, such as plain text or a combo column,
                                // starts as an empty string for a new deal.
                                objInstallmentDetails.Insert(i, "");
                            }
                            else
                            {
                                if (j < grdInstallment.GridRows)
                                {
                                    if (grdInstallment.GetValue(j, i) != -1)
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment.GetValue(j, i));
                                    }
                                    else
                                    {
                                        objInstallmentDetails.Insert(i, grdInstallment[j,i]);
                                    }
                                }
                            }
                        }
                    }
                    // The row's values are turned into an array here, and a new list is started
                    // for the next row at the top of the loop.
                    objInstallmentcoll.Add(objInstallmentDetails.ToArray());
                }
                // Replacing ArrayDataSource discards what was typed in the grid. For a new deal,
                // edited EMI, principal and interest values are recomputed from the header.
                grdInstallment.ArrayDataSource = objInstallmentcoll.ToArray();
                // DataBind shows the new source. From here on, GetValue and the indexer read the
                // rebuilt rows, which FillInstallmentChequeNoInGrid then renumbers.
                grdInstallment.DataBind();
                
                // Every row received the same cheque number above. This pass numbers them in
                // sequence unless ECS is checked.
                FillInstallmentChequeNoInGrid(bIsGo);
            }
            catch (Exception objException)
            {
                // Conversion failures, such as text in the EMI, basic, interest or cheque box,
                // arrive here before the source is replaced, so the grid keeps its rows.
                // GetInstallmentDeletedRows may still have changed GridRows and queued markers by
                // then.
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Error);
                tabHirePurchase.SelectedIndex = 2;
            }
        }

        /// <summary>
        /// For a loaded deal, queues rows past the new count for deletion with their transaction
        /// id, voucher number and reference, then trims GridRows to the count. A reconciled row
        /// stops the scan with a message before the trim, and rows queued before it stay queued.
        /// </summary>
        void GetInstallmentDeletedRows(int iNoOfInstallment)
        {
            try
            {
                // A new invoice (header 0) or a count of 0 queues nothing and leaves GridRows
                // unchanged.
                if (iNoOfInstallment > 0 && m_iHeaderId > 0)
                {
                    HPMarkDeleted objHPMarkDeleted = null;
                    // The scan runs up to the index the grid reports as its last edited row, not
                    // up to GridRows, so rows past that index are never examined.
                    int iRowsCount=grdInstallment.GetLastEditRowIndex();
                    for (int i = 0; i < iRowsCount; i++)
                    {

                        if (i > iNoOfInstallment)
                        {
                            objHPMarkDeleted = new HPMarkDeleted();
                            // Each marker takes the id behind the hidden transaction id and
                            // reference columns, plus the voucher number. These are the same
                            // values FillInstallmentDetails carries through a rebuild for a loaded
                            // deal.
                            objHPMarkDeleted.TransactionId = Convert.ToInt64(grdInstallment.GetValue(i, "iTransactionId"));
                            objHPMarkDeleted.VoucherNumber = Convert.ToString(grdInstallment.GetValue(i, "sVoucherNo"));
                            objHPMarkDeleted.iRef = Convert.ToInt64(grdInstallment.GetValue(i, "iRef"));
                            if (Convert.ToBoolean(grdInstallment.GetValue(i, "bBrs")))
                            {
                                MessageBox.Show(GlobalPref.GetResourceValueResx("msgthisinstallmentiscommitedcheckisalreadyaccepted"));
                                return;
                            }
                            m_lstInstallmentDeleted.Add(objHPMarkDeleted);
                        }
                    }
                    // GridRows is then set to the count, and FillInstallmentDetails replaces the
                    // whole source right after this returns.
                    grdInstallment.GridRows = iNoOfInstallment;
                }
            }
            catch (Exception)
            {
                // Rethrowing sends any failure to the caller's catch, which shows it and stops the
                // rebuild before the source is replaced.
                throw;
            }
        }

        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Only the first selected row is handled.
        /// </summary>
        private void btnExchangeDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // A null SelectedRowIndex means no selection, and the select-a-row message appears
                // instead of a confirmation.
                if (grdExchange.SelectedRowIndex != null)
                {
                    int iRowIndex = grdExchange.SelectedRowIndex[0];
                    DeleteExchangeRow(iRowIndex);
                }
                else
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgValidDeleteQuestion"), GlobalPref.GetResourceValueResx("WndHirePurchaseSale"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception objException)
            {
                // Any failure in reading the selection or building the marker is shown here; the
                // grid is left as it was.
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("WndHirePurchaseSale"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

       

        /// <summary>
        /// After a Yes, queues a deletion marker with the row's transaction id and voucher number.
        /// Nothing here removes the row from grdExchange.
        /// </summary>
        void DeleteExchangeRow(int iRowIndex)
        {
            try
            {

                // A negative index does nothing and shows no confirmation.
                if (iRowIndex > -1)
                {
                    if (MessageBox.Show(GlobalPref.GetResourceValueResx("msgDeleteQuestion"), GlobalPref.GetResourceValueResx("WndHirePurchaseSale"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        HPMarkDeleted objHPMarkDeleted = new HPMarkDeleted();
                        // Both values are read as cell text. Text that is not a whole number makes
                        // Convert.ToInt64 throw; the catch shows it and no marker is queued.
                        objHPMarkDeleted.TransactionId = Convert.ToInt64(grdExchange.GetText(iRowIndex, "iTransactionId"));
                        objHPMarkDeleted.VoucherNumber = Convert.ToString(grdExchange.GetText(iRowIndex, "sVoucherNo"));
                        // The marker joins m_lstExchangeDeleted, which the next save attempt sends
                        // as DeletedExchangeDetails.
                        m_lstExchangeDeleted.Add(objHPMarkDeleted);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void lblFinanceBank_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

       
        #endregion

        #region Calculations

        private void dgtxtExAmount_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void chkEcs_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Selector.SelectionChanged is a bubbling routed event, so changes in CmbInterestType,
        /// CmbDatetype and cmbWeekDays also reach this handler. The sender is still the TabControl,
        /// so while the installment tab is selected, each of those combo changes also resets the
        /// basic.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Index 2 is the installment tab. Entering it recomputes the basic as hire −
                // advance − exchange total, rounded to 5 places with banker's rounding. For
                // example, 50000 − 10000 − 5000 = 35000.
                if (((TabControl)sender).SelectedIndex == 2)
                {
                    decimal dBalanceAmount = 0;
                    // A blank advance is written back as 0 before parsing, so only non-numeric
                    // text can make this conversion throw.
                    if (txtAdvance.Text == "")
                        txtAdvance.Text = "0";
                    // The cached advance is refreshed here, so CalculatePickAmount works with this
                    // value after the tab change.
                    m_dAdvanceAmount = Convert.ToDecimal(txtAdvance.Text);

                    // No basic is written while the hire amount is zero.
                    if (m_dHireAmount > 0 && m_dAdvanceAmount >= 0)
                    {
                        dBalanceAmount = m_dHireAmount - m_dAdvanceAmount;
                        // This is the same column total SaveHirePurchageSale adds in its balance
                        // check. A basic written here meets that check unless rounding to 5 places
                        // drops digits.
                        dBalanceAmount = dBalanceAmount - ((decimal)grdExchange.GetTotal("dExchangeAmount"));
                        txtInstallmenBasic.Text = Decimal.Round(dBalanceAmount, 5, MidpointRounding.ToEven).ToString();
                    }
                }
            }
            catch (Exception objException)
            {
                // A non-numeric advance or exchange total is reported here, and the basic keeps
                // its previous text.
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// When focus leaves anything inside the tab control while the exchange tab (index 1) is
        /// selected, checks that the exchange total is not above hire minus advance. LostFocus is a
        /// bubbling routed event, so this runs each time a child control there loses focus. With
        /// hire 50000, advance 10000 and exchange 45000, the net of 40000 is below 45000, so the
        /// message quotes 40000 and the exchange tab is selected again.
        /// </summary>
        private void TabControl_LostFocus(object sender, RoutedEventArgs e)
        {
            decimal dAdvanceAmount=0;
            decimal dHireAmount=0;
            decimal dExchangeTotalAmount = 0;
            decimal dNetDownpayment = 0;
            // There is no try here, so non-numeric hire text throws out of this handler on any
            // tab, even before the index check.
            if (txtHireAmount!=null && !string.IsNullOrEmpty(txtHireAmount.Text))
                    dHireAmount = Convert.ToDecimal(txtHireAmount.Text);

            if (((TabControl)sender).SelectedIndex != 0)
            {
                if (((TabControl)sender).SelectedIndex == 1)
                {
                    if (txtAdvance != null && !string.IsNullOrEmpty(txtAdvance.Text))
                        dAdvanceAmount = Convert.ToDecimal(txtAdvance.Text);
                    
                    if (grdExchange != null)
                        dExchangeTotalAmount= Convert.ToDecimal(grdExchange.GetTotal(3));

                    dNetDownpayment = dHireAmount - dAdvanceAmount;
                    
                    if(dNetDownpayment < dExchangeTotalAmount)
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("msgExchangeAmountshouldnotgreaterthan") + dNetDownpayment + ",");
                        // Selecting index 1 again keeps the user on the exchange tab until the
                        // exchange total fits.
                        tabHirePurchase.SelectedIndex = 1;
                        return;
                    }
                }
            }

        }

        
        /// <summary>
        /// Caps the basic at hire − advance − exchange total, where GetTotal(3) is the exchange
        /// amount column. With hire 50000, advance 10000 and exchange 5000, anything above 35000 is
        /// reset to 35000. Interest is recalculated in either case.
        /// </summary>
        private void txtInstallmenBasic_LostFocus(object sender, RoutedEventArgs e)
        {
            decimal dBalanceAmount = 0;
            decimal dHireAmount = 0;
            decimal dAdvanceAmount = 0;
            decimal dInstallmentbasicAmount = 0;

            try
            {
                if (txtHireAmount!=null && !string.IsNullOrEmpty(txtHireAmount.Text))
                    dHireAmount = Convert.ToDecimal(txtHireAmount.Text);
                if (txtAdvance!=null && !string.IsNullOrEmpty(txtAdvance.Text))
                    dAdvanceAmount = Convert.ToDecimal(txtAdvance.Text);
                // The exchange total is added into the same variable, so from here on
                // dAdvanceAmount means advance plus exchange.
                if (grdExchange != null)
                    dAdvanceAmount = dAdvanceAmount + (Convert.ToDecimal(grdExchange.GetTotal(3)));

                dBalanceAmount = dHireAmount - dAdvanceAmount;
                // The sender is cast to FTextBox, so wiring this handler to another control type
                // throws into the catch.
                if (!string.IsNullOrEmpty(((FTextBox)sender).Text))
                    dInstallmentbasicAmount = Convert.ToDecimal(((FTextBox)sender).Text);

                if (dBalanceAmount < dInstallmentbasicAmount)
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgInstallmentAmountshouldnotgreaterthan")+" '" + dBalanceAmount + "'");
                    // The reset value is rounded to 5 places with banker's rounding, the same way
                    // TabControl_SelectionChanged writes the basic.
                    txtInstallmenBasic.Text = Decimal.Round(dBalanceAmount, 5, MidpointRounding.ToEven).ToString();
                }

                CalculateInterestRate();
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Index 0 (--Select--) only updates which input is visible.
        /// </summary>
        void CmbDatetype_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int iRecurenceType = CmbDatetype.SelectedIndex;
            // The visibility change resets all three frequency inputs first, so the recalculation
            // below always sees a count of 1 for the newly chosen mode.
            RecursionSelectionChange(iRecurenceType);
            if (iRecurenceType > 0)
            {
                CalculateInterestRate();
            }
        }

        /// <summary>
        /// Resets all three frequency inputs to their first value before showing the one for the
        /// mode, so a value from another mode never carries over. The combo index is cast straight
        /// to HPDataType, so the order of the CmbDatetype items must follow that enum.
        /// </summary>
        void RecursionSelectionChange(int iRecurenceType)
        {
            // The weekday combo goes back to its first item, index 0, which
            // FillDateOnReOccurenceType reads as Sunday.
            cmbWeekDays.SelectedIndex = 0;
            // The month-day spinner goes back to day 1, the smallest day a Date schedule accepts.
            fspinMonthDays.Value = 1;
            // The count goes back to 1. CalculateInterestRate and GetRecursionData read this box
            // for the Days, Weeks and Months modes.
            txtNoDays.Text = "1";
            switch ((HPDataType)iRecurenceType)
            {
                case HPDataType.Days:
                case HPDataType.Weeks:
                case HPDataType.Months:
                    txtNoDays.Visibility = Visibility.Visible;
                    cmbWeekDays.Visibility = Visibility.Collapsed;
                    break;
                case HPDataType.Date:
                    // Date shows the day-of-month spinner and hides the count box and the weekday
                    // combo.
                    this.fspinMonthDays.Visibility = Visibility.Visible;
                    txtNoDays.Visibility = Visibility.Collapsed;
                    cmbWeekDays.Visibility = Visibility.Collapsed;
                    break;
                case HPDataType.Day:
                    fspinMonthDays.Visibility = Visibility.Collapsed;
                    txtNoDays.Visibility = Visibility.Collapsed;
                    // Day shows only the weekday combo.
                    cmbWeekDays.Visibility = Visibility.Visible;
                    break;
                case HPDataType.PerMonth:
                    fspinMonthDays.Visibility = Visibility.Collapsed;
                    txtNoDays.Visibility = Visibility.Collapsed;
                    cmbWeekDays.Visibility = Visibility.Collapsed;
                    // End of Month needs no value, so all three inputs are hidden.
                    break;
                default:
                    fspinMonthDays.Visibility = Visibility.Collapsed;
                    txtNoDays.Visibility = Visibility.Collapsed;
                    cmbWeekDays.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void txtNoDays_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the count box recalculates the interest and the installment amount. When
            // auto fill is on, that also rebuilds the grid.
            CalculateInterestRate();
        }

        private void txtInterestRate_LostFocus(object sender, RoutedEventArgs e)
        {
            CalculateInterestRate();
        }

        /// <summary>
        /// The count may not drop below the number of reconciled installments in the loaded deal.
        /// When it would, nothing is recalculated.
        /// </summary>
        private void txtNoInstallment_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // A blank box skips the reconciled check and goes straight to the recalculation,
                // which writes 1 back into the box.
                if (txtNoInstallment.Text.Trim().Length > 0)
                    if (Convert.ToInt32(txtNoInstallment.Text) < m_iBrsCompletdCount)
                    {
                        // With 3 reconciled installments, a count of 2 is refused here. The box
                        // keeps the 2 the user typed and nothing is recalculated.
                        MessageBox.Show(GlobalPref.GetResourceValueResx("msgNumberofInstallmentshouldbegreaterthenthechecksreconciled"));
                        return;
                    }
                CalculateInterestRate();
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CmbInterestType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 is simple and index 2 is compound interest; index 0 leaves the figures as
            // they are.
            if (CmbInterestType.SelectedIndex == 1 || CmbInterestType.SelectedIndex == 2)
            {
                CalculateInterestRate();
            }
        }
        #endregion

        #region Down Payment

        /// <summary>
        /// A saved payment (TransactionId &gt; 0) is collapsed and queued for deletion. It stays in
        /// gdPayment.Children, so the payment loops still see it. A reconciled (BRS) payment cannot
        /// be removed. An unsaved payment is taken out of the grid; its row definition stays but,
        /// being Auto, takes no space.
        /// </summary>
        private void ucCtrl_OnDeletePaymentMethodClick(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                // Only payment controls are handled, and the sender is the control that raised the
                // event.
                if (sender is ucHirePurchaseCtrl)
                {
                    // The question uses OK and Cancel, and only OK changes anything.
                    if (MessageBox.Show(GlobalPref.GetResourceValueResx("msgWouldyouliketoremove"), GlobalPref.GetResourceValueResx("WndHirePurchaseSale"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        ucHirePurchaseCtrl hp = sender as ucHirePurchaseCtrl;
                        // A control without payment data has nothing saved, so it is simply taken
                        // out of the grid.
                        if (hp.HPDownPaymentData != null)
                        {
                            if (hp.HPDownPaymentData.TransactionId > 0)
                            {
                                if (hp.HPDownPaymentData.BRS)
                                {
                                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgUsercannotremovedthispaymentwhichisalreadycommited"));
                                    return;
                                }
                                // Unlike exchange and installment markers, this marker also
                                // carries the payment's voucher type id.
                                HPMarkDeleted objHPMarkDeleted = new HPMarkDeleted();
                                objHPMarkDeleted.TransactionId = hp.HPDownPaymentData.TransactionId;
                                objHPMarkDeleted.VoucherNumber = hp.HPDownPaymentData.VoucherNo;
                                objHPMarkDeleted.VoucherTypeId = hp.HPDownPaymentData.VoucherTypeId;
                                m_lstDownPaymentDeleted.Add(objHPMarkDeleted);
                                hp.Visibility = Visibility.Collapsed;
                            }
                            else
                                gdPayment.Children.Remove(hp);
                        }
                        else
                        {
                            gdPayment.Children.Remove(hp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends a payment control in a new Auto row, wired with the same four handlers so the
        /// new row can add, delete and pick further rows. An empty advance box or a non-numeric
        /// balance label makes the Convert.ToDecimal calls throw out of this handler.
        /// </summary>
        private void ucCtrl_OnAddPaymentMethodClick(object sender, RoutedEventArgs e)
        {
            // Each new control gets the same invoice date, invoice number and currency as the
            // other payment controls.
            ucHirePurchaseCtrl objucHirePurchaseCtrl = new ucHirePurchaseCtrl(m_iDate, m_sInvoiceNo, m_iInvoiceDate, m_iCurrencyId);
            objucHirePurchaseCtrl.OnAddPaymentMethodClick += new OnAddPaymentMethod(ucCtrl_OnAddPaymentMethodClick);
            objucHirePurchaseCtrl.OnDeletePaymentMethodClick += new OnDeletePaymentMethod(ucCtrl_OnDeletePaymentMethodClick);
            objucHirePurchaseCtrl.OnPickAmountClick += new OnPickAmount(objucHirePurchaseCtrl_OnPickAmountClick);
            objucHirePurchaseCtrl.OnTextPickAmountChanged += new OnTextPickAmount(ucCtrl_OnTextPickAmountChanged);
            objucHirePurchaseCtrl.AdvanceAmount = Convert.ToDecimal(txtAdvance.Text);
            objucHirePurchaseCtrl.BalanceAmount = Convert.ToDecimal(lblBalanceShow.Content);
            // Each control sits in its own Auto-height row, so the controls stack downwards as
            // payments are added.
            RowDefinition dyncRow = new RowDefinition();
            dyncRow.Height = new GridLength(1, GridUnitType.Auto);
            gdPayment.RowDefinitions.Add(dyncRow);
            gdPayment.Children.Add(objucHirePurchaseCtrl);
            // The last row index is the row just added.
            System.Windows.Controls.Grid.SetRow(objucHirePurchaseCtrl, gdPayment.RowDefinitions.Count - 1);
        }

        /// <summary>
        /// The first call returns the unallocated advance, which becomes this row's amount. The
        /// second recomputes with that amount included, so the balance shows 0. With advance 10000
        /// and 6000 elsewhere, the row gets 4000 and the balance then shows 0.
        /// </summary>
        private void objucHirePurchaseCtrl_OnPickAmountClick(object sender, RoutedEventArgs e)
        {
            if (sender is ucHirePurchaseCtrl)
            {
                // A blank advance box makes Pick do nothing at all.
                if (txtAdvance.Text.Length > 0)
                {
                    (sender as ucHirePurchaseCtrl).Amount = CalculatePickAmount();
                    CalculatePickAmount();
                }
            }
        }

        /// <summary>
        /// This is the same two-step pick for external finance. The first call sizes txtEFAmount;
        /// the second refreshes the balance with it included.
        /// </summary>
        private void btnPickAmount_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            txtEFAmount.Text = Convert.ToString(CalculatePickAmount());
            CalculatePickAmount();
        }

        private void ucCtrl_OnTextPickAmountChanged(object sender, RoutedEventArgs e)
        {
            if (sender is FTextBox)
            {
                // Only an FTextBox sender triggers a recalculation. The returned amount is
                // discarded; only the balance label and the controls' balances are refreshed.
                CalculatePickAmount();
            }
        }

        /// <summary>
        /// Only refreshes the balance; the returned amount is discarded.
        /// </summary>
        private void txtEFAmount_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtEFAmount.Text.Length > 0)
                CalculatePickAmount().ToString();
        }

        /// <summary>
        /// The remaining advance is m_dAdvanceAmount minus the payments total. It is shown as the
        /// advance balance and pushed into every payment control. With advance 10000 and 6000
        /// allocated, it returns 4000.
        /// </summary>
        decimal CalculatePickAmount()
        {
            decimal dPickAmount = 0;
            decimal dHPDownPaymentTotalAmount = 0;
            ucHirePurchaseCtrl objucHirePurchaseCtrl;
            try
            {
                // Both the hire and advance boxes must be non-empty; otherwise 0 is returned and
                // nothing is refreshed.
                if (txtHireAmount.Text.Length > 0 && txtAdvance.Text.Length > 0)
                {
                    // The total covers every payment control and the external finance amount.
                    dHPDownPaymentTotalAmount = GetHPDownPaymentTotalAmount();
                    // The cached advance is refreshed by txtAdvance_LostFocus and by switching to
                    // the installment tab, not by typing. When the payments exceed it, this warns
                    // and returns 0 without touching the label.
                    if (m_dAdvanceAmount < dHPDownPaymentTotalAmount)
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("msgAmountValuesisGreatethanTotalamount"));
                        return decimal.Zero;
                    }
                    dPickAmount = m_dAdvanceAmount - dHPDownPaymentTotalAmount;
                    // The label holds the rounded balance, and each control then reads it back, so
                    // every control sees the same rounded figure.
                    lblBalanceShow.Content = Decimal.Round(dPickAmount, 5, MidpointRounding.ToEven).ToString();
                    for (int i = 0; i < gdPayment.Children.Count; i++)
                    {
                        // Each payment control, visible or collapsed, receives the current advance
                        // text and the rounded balance.
                        if(gdPayment.Children[i]!=null)
                            if (gdPayment.Children[i] is ucHirePurchaseCtrl)
                            {
                                objucHirePurchaseCtrl = (gdPayment.Children[i]) as ucHirePurchaseCtrl;
                                objucHirePurchaseCtrl.AdvanceAmount = Convert.ToDecimal(txtAdvance.Text);
                                objucHirePurchaseCtrl.BalanceAmount = Convert.ToDecimal(lblBalanceShow.Content);
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure after dPickAmount was computed, such as a non-numeric advance in the
                // loop, still returns the computed amount.
                MessageBox.Show(ex.Message);
            }
            return dPickAmount;
        }

        #endregion

        #region Installment Details


        /// <summary>
        /// Recomputes the interest figure and the per-installment amount from the header boxes and,
        /// when auto fill is on, rebuilds the grid. It reads the basic, the rate as a percentage
        /// and the frequency count. It then turns the recurrence mode into the fraction of a year
        /// one period covers, applies simple or compound interest for one period and divides basic
        /// and interest evenly over the installment count. Every input handler on the installment
        /// tab ends up here.
        /// </summary>
        void CalculateInterestRate()
        {
            decimal dInterestRateAmount = 0;
            decimal dBasicDebitAmount = 0;
            decimal dInterestRate = 0;
            decimal dOneRate = 0;
            int iDays = 0;
            // This is set first so that any early return below leaves 0 in place of a figure from
            // earlier inputs.
            if (txtInstallmentAmt != null)
                txtInstallmentAmt.Text = "0";
            try
            {
                // Each else binds to the inner if. A missing basic returns without a message; a
                // missing rate or count shows one.
                if (txtInstallmenBasic != null)
                    if (!string.IsNullOrEmpty(txtInstallmenBasic.Text))
                        dBasicDebitAmount = Convert.ToDecimal(txtInstallmenBasic.Text);
                    else
                        return;
                if (txtInterestRate != null)
                    if (!string.IsNullOrEmpty(txtInterestRate.Text))
                        dInterestRate = Convert.ToDecimal(txtInterestRate.Text) / 100;
                    else
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterRateofInterest"));
                        return;
                    }
                if (txtNoDays != null)
                    if (!string.IsNullOrEmpty(txtNoDays.Text))
                        iDays = Convert.ToInt32(txtNoDays.Text);
                    else
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterrecurrencefrequency"));
                        return;
                    }

                // The period fraction of a year depends on the mode index. Days gives count/365;
                // Weeks and Day give count/52; Months, Date and End of Month give count/12. For
                // Date, Day and End of Month the count box is hidden and RecursionSelectionChange
                // has set it to 1, so the fraction is 1/12 or 1/52. With mode --Select-- the
                // fraction stays 0.
                if (CmbDatetype != null && CmbDatetype.SelectedIndex > 0 && iDays > 0)
                {
                    if (CmbDatetype.SelectedIndex == 1)
                    {
                        dOneRate = Convert.ToDecimal(iDays) / 365;
                    }
                    else if (CmbDatetype.SelectedIndex == 2)
                    {
                        dOneRate = Convert.ToDecimal(iDays) / 52;
                    }
                    else if (CmbDatetype.SelectedIndex == 3)
                    {
                        dOneRate = Convert.ToDecimal(iDays) / 12;
                    }
                    else if (CmbDatetype.SelectedIndex == 4)
                    {
                        dOneRate = Convert.ToDecimal(iDays) / 12;
                    }
                    else if (CmbDatetype.SelectedIndex == 5)
                    {
                        dOneRate = Convert.ToDecimal(iDays) / 52;
                    }
                    else if (CmbDatetype.SelectedIndex == 6)
                    {
                        dOneRate = Convert.ToDecimal(iDays) / 12;
                    }
                }

                // Index 0 of the interest type leaves the interest at 0, so the installment amount
                // is basic/n alone: 12000 over 12 gives 1000.
                if (CmbInterestType.SelectedIndex == 1)
                {
                    // Simple interest for one period is basic × rate × fraction. With basic 12000,
                    // rate 12 and Months with count 1: 12000 × 0.12 × 1/12 = 120, shown with a
                    // total of 12120.
                    dInterestRateAmount = dBasicDebitAmount * dInterestRate * dOneRate;
                    // The labels change only when the result is above zero. A zero rate or a zero
                    // fraction leaves the previous interest and total text in place.
                    if (dInterestRateAmount > 0)
                    {
                        txtInterestAmount.Text = Decimal.Round(dInterestRateAmount, 5, MidpointRounding.ToEven).ToString();
                        txtTotalAmt.Text = Decimal.Round((dInterestRateAmount + dBasicDebitAmount), 5, MidpointRounding.ToEven).ToString();
                    }
                }
                else if (CmbInterestType.SelectedIndex == 2)
                {
                    // This is (1 + rate) raised to the period fraction, times the basic, computed
                    // through double. The result includes the basic itself: 12000 at 12 for 1/12
                    // gives about 12113.87. The interest and total labels are not written on this
                    // path.
                    dInterestRateAmount = (decimal)System.Math.Pow((double)(1 + dInterestRate), (double)dOneRate) * dBasicDebitAmount;
                }
                decimal decEmi = 0;

                if (txtNoInstallment != null)
                {
                    int iInsallmentNos;
                    // A blank or non-positive count becomes 1 and is written back, so the fill
                    // below always builds at least one row.
                    if (!string.IsNullOrEmpty(txtNoInstallment.Text) && Convert.ToInt32(txtNoInstallment.Text) > 0)
                        iInsallmentNos = Convert.ToInt32(txtNoInstallment.Text);
                    else
                    {
                        iInsallmentNos = 1;
                        txtNoInstallment.Text = iInsallmentNos.ToString();
                    }
                    // The per-installment amount is basic/n + interest/n. For the simple example
                    // over 12 installments: 1000 + 10 = 1010.
                    decEmi = (dBasicDebitAmount / iInsallmentNos) + (dInterestRateAmount / iInsallmentNos);
                    // A zero or negative amount leaves the box at the 0 written at the start.
                    if (decEmi > 0)
                    {
                        txtInstallmentAmt.Text = Decimal.Round(decEmi, 5, MidpointRounding.ToEven).ToString();
                    }
                }
                // Auto fill passes bIsGo false, so an empty cheque number raises no prompt from
                // here.
                if (chkDoNotAutoFill != null)
                {
                    if (chkDoNotAutoFill.IsChecked == false)
                    {
                        FillInstallmentDetails(false);
                    }
                }
            }
            catch (Exception objException)
            {
                // Any conversion failure ends the method here. The installment amount keeps the 0
                // written at the start, and the grid is not rebuilt.
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Fixed columns occupy array indexes 0 to 5: account, product, quantity, exchange amount,
        /// then the hidden voucher number and transaction id. CreateGridBodyFields tags columns 0,
        /// 1 and 2 by position, and the basic checks read the exchange total with GetTotal(3), so
        /// this order must hold.
        /// </summary>
        void CreatingExchangeDetailsGrid()
        {
            try
            {
                // The double-click handler is attached before any column exists. It later reads
                // the tags that CreateGridBodyFields stores on the columns.
                grdExchange.DoubleClick += new FGrid.DoubleClickEventHandler(dg_DoubleClick);
                // Clearing first makes the grid start with no columns before the fixed ones are
                // added.
                grdExchange.Columns.Clear();
                GridColumnDetails objColDetails = new GridColumnDetails();
                objColDetails.Mandatory = true;
                objColDetails.Name = "iExchangeAccountId";
                objColDetails.HeaderText = "Exchange Account";
                objColDetails.DataPropertyname = "ExchangeAccountId";
                objColDetails.ColumnType = GridColumnType.Comboxbox;
                objColDetails.DataType = ColumnDataType.NumericInt;
                objColDetails.ArrayIndex = 0;
                objColDetails.OptType = OptionControlType.MasterSelectionControl;
                objColDetails.MasterTypeId = Convert.ToInt32(MasterType.Account);
                objColDetails.Filter = "iAccountTypeId=2";
                objColDetails.Width = 200;
                objColDetails.Frozen = false;
                // The columns are added in ArrayIndex order, so each column's position in Columns
                // equals its array index.
                grdExchange.AddColumnToGrid(objColDetails);

                GridColumnDetails objColDetails1 = new GridColumnDetails();
                objColDetails1.Mandatory = true;
                objColDetails1.Name = "iProduct";
                objColDetails1.HeaderText = "Product";
                objColDetails1.DataPropertyname = "ProductId";
                objColDetails1.ColumnType = GridColumnType.Comboxbox;
                objColDetails1.DataType = ColumnDataType.NumericInt;
                objColDetails1.OptType = OptionControlType.MasterSelectionControl;
                objColDetails1.MasterTypeId = Convert.ToInt32(MasterType.Product);
                objColDetails1.MasterName = "Product";
                objColDetails1.Width = 200;
                objColDetails1.Frozen = false;
                objColDetails1.ArrayIndex = 1;
                grdExchange.AddColumnToGrid(objColDetails1);

                GridColumnDetails objColDetails2 = new GridColumnDetails();
                objColDetails2.Mandatory = true;
                objColDetails2.Name = "dQuantity";
                objColDetails2.HeaderText = "Quantity";
                objColDetails2.DataPropertyname = "Quantity";
                objColDetails2.ColumnType = GridColumnType.TextBox;
                objColDetails2.DataType = ColumnDataType.NumericFloat;
                objColDetails2.Width = 150;
                objColDetails2.Frozen = false;
                objColDetails2.ArrayIndex = 2;
                grdExchange.AddColumnToGrid(objColDetails2);

                GridColumnDetails objColDetails3 = new GridColumnDetails();
                objColDetails3.Mandatory = true;
                objColDetails3.Name = "dExchangeAmount";
                objColDetails3.HeaderText = "Exchange Amount";
                objColDetails3.DataPropertyname = "ExchangeAmount";
                objColDetails3.ColumnType = GridColumnType.TextBox;
                objColDetails3.DataType = ColumnDataType.NumericFloat;
                objColDetails3.Width = 150;
                objColDetails3.ArrayIndex = 3;
                objColDetails3.Frozen = false;
                objColDetails3.ShowTotal = true;
                grdExchange.AddColumnToGrid(objColDetails3);
                // The same variable is reused for the two hidden columns, voucher number and
                // transaction id. DeleteExchangeRow reads both to build its markers.
                objColDetails3 = new GridColumnDetails();
                objColDetails3.Name = "sVoucherNo";
                objColDetails3.HeaderText = "Voucher No";
                objColDetails3.DataPropertyname = "VoucherNo";
                objColDetails3.ColumnType = GridColumnType.TextBox;
                objColDetails3.DataType = ColumnDataType.String;
                objColDetails3.ReadOnly = true;
                objColDetails3.Width = 100;
                objColDetails3.ArrayIndex = 4;
                objColDetails3.Hidden = true;
                grdExchange.AddColumnToGrid(objColDetails3);

                objColDetails3 = new GridColumnDetails();
                objColDetails3.Name = "iTransactionId";
                objColDetails3.HeaderText = "Transaction Id";
                objColDetails3.DataPropertyname = "TransactionId";
                objColDetails3.ColumnType = GridColumnType.TextBox;
                objColDetails3.DataType = ColumnDataType.NumericInt;
                objColDetails3.Width = 100;
                objColDetails3.ReadOnly = true;
                objColDetails3.ArrayIndex = 5;
                objColDetails3.Hidden = true;
                grdExchange.AddColumnToGrid(objColDetails3);

                grdExchange.RowHeight = 20;
                grdExchange.RowHeaderVisible = true;
                // Unlike the installment grid, the exchange grid lets users add rows directly.
                grdExchange.AllowUserToAddRows = true;

                m_arrEFVWVoucherFields = null;
                // The shared field array now holds the exchange voucher type's fields and replaces
                // whatever CreateExtraFields stored there.
                m_arrEFVWVoucherFields = GetVoucherFieldsByVoucherType(m_iExchangeDetails);
                // The returned value is the next free array index, which is the total column
                // count. It sizes both the number of empty rows and their width: six fixed columns
                // plus two extra fields give an 8 × 8 source.
                int iTotColLenght = CreateGridBodyFields(m_arrEFVWVoucherFields, grdExchange, 6, true);
                object[][] obj = new object[iTotColLenght][];
                for (int i = 0; i < iTotColLenght; i++)
                {
                    obj[i] = new object[iTotColLenght];
                }
                // Each empty row array is as wide as the total column count, so every column,
                // fixed or generated, has a slot.
                grdExchange.ArrayDataSource = obj;
                grdExchange.DataBind();
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemHPExchangeDetHead"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Fixed columns in array order are: 0 date, 1 EMI, 2 principal, 3 interest, 4 cheque, 5
        /// drawn on, 6 deposited in, 7 transaction id, 8 reference, 9 voucher number, 10 BRS. Extra
        /// voucher fields follow from 11. chkDoNotAutoFill_Click uses indexes 2 and 3, and
        /// CreateGridBodyFields tags 4 and 5, so this order must hold.
        /// </summary>
        void CreatingInstallmentDetailsGrid()
        {
            try
            {
                grdInstallment.DoubleClick += new FGrid.DoubleClickEventHandler(dg_DoubleClick);
                // iddccol hands out array indexes in order, so each fixed column's index equals
                // its position. After the last fixed column it is 11, the first index for extra
                // fields.
                int iddccol = 0;
                m_arrEFVWVoucherFields = null;
                // The fields are fetched before the fixed columns are built; CreateGridBodyFields
                // uses them at the end of this method.
                m_arrEFVWVoucherFields = GetVoucherFieldsByVoucherType(m_iIntrestDetails);
                GridColumnDetails objColdetails = new GridColumnDetails();
                objColdetails.Mandatory = true;
                objColdetails.ArrayIndex = iddccol++;
                objColdetails.Name = "iInstallmentDate";
                objColdetails.HeaderText = GlobalPref.GetResourceValueResx("lblDate");
                objColdetails.ColumnType = GridColumnType.DateType;
                objColdetails.DataType = ColumnDataType.NumericInt;
                objColdetails.Width = 150;
                objColdetails.Frozen = false;
                grdInstallment.AddColumnToGrid(objColdetails);

                objColdetails = new GridColumnDetails();
                objColdetails.ArrayIndex = iddccol++;
                objColdetails.Mandatory = true;
                objColdetails.Name = "dTotalEmi";
                objColdetails.HeaderText = "Total EMI";
                objColdetails.ColumnAlignment = ColumnAlignment.Right;
                objColdetails.ColumnType = GridColumnType.TextBox;
                objColdetails.DataType = ColumnDataType.NumericFloat;
                // EMI, principal and interest show as many decimals as the default currency has.
                objColdetails.Precision = GlobalPref.DefaultCurrency.NoofDecimals;
                objColdetails.Width = 150;
                objColdetails.Frozen = false;
                objColdetails.ShowTotal = true;
                grdInstallment.AddColumnToGrid(objColdetails);

                objColdetails = new GridColumnDetails();
                objColdetails.ArrayIndex = iddccol++;
                objColdetails.Mandatory = true;
                objColdetails.Name = "dPrincipleAmount";
                objColdetails.ColumnAlignment = ColumnAlignment.Right;
                objColdetails.HeaderText = GlobalPref.GetResourceValueResx("lblPrincipletAmt");
                objColdetails.ColumnType = GridColumnType.TextBox;
                objColdetails.Precision = GlobalPref.DefaultCurrency.NoofDecimals;
                objColdetails.DataType = ColumnDataType.NumericFloat;
                objColdetails.Width = 150;
                objColdetails.Frozen = false;
                objColdetails.ReadOnly = true;
                objColdetails.ShowTotal = true;
                grdInstallment.AddColumnToGrid(objColdetails);

                objColdetails = new GridColumnDetails();
                objColdetails.ArrayIndex = iddccol++;
                objColdetails.Mandatory = true;
                objColdetails.Name = "dInterestAmount";
                objColdetails.ColumnAlignment = ColumnAlignment.Right;
                objColdetails.HeaderText = GlobalPref.GetResourceValueResx("lblInterestAmt");
                objColdetails.ColumnType = GridColumnType.TextBox;
                objColdetails.DataType = ColumnDataType.NumericFloat;
                objColdetails.Precision = GlobalPref.DefaultCurrency.NoofDecimals;
                objColdetails.Width = 150;
                objColdetails.Frozen = false;
                objColdetails.ShowTotal = true;
                objColdetails.ReadOnly = true;
                grdInstallment.AddColumnToGrid(objColdetails);

                objColdetails = new GridColumnDetails();
                objColdetails.ArrayIndex = iddccol++;
                objColdetails.Mandatory = true;
                objColdetails.Name = "sChequeNo";
                objColdetails.HeaderText = GlobalPref.GetResourceValueResx("lblChequeNo");
                objColdetails.ColumnType = GridColumnType.TextBox;
                // Despite the s prefix, this column is typed NumericInt. FillInstallmentDetails
                // stores Int64 values in it.
                objColdetails.DataType = ColumnDataType.NumericInt;
                objColdetails.Width = 150;
                objColdetails.Frozen = false;
                grdInstallment.AddColumnToGrid(objColdetails);

                objColdetails = new GridColumnDetails();
                objColdetails.ArrayIndex = iddccol++;
                objColdetails.Mandatory = true;
                objColdetails.Name = "sDrawnOn";
                objColdetails.HeaderText = GlobalPref.GetResourceValueResx("lblDrawnOn");
                objColdetails.ColumnType = GridColumnType.TextBox;
                objColdetails.DataType = ColumnDataType.String;
                objColdetails.Filter = "";
                objColdetails.Width = 150;
                objColdetails.Frozen = false;
                grdInstallment.AddColumnToGrid(objColdetails);

                objColdetails = new GridColumnDetails();
                objColdetails.ArrayIndex = iddccol++;
                objColdetails.Name = "iDepositeIn";
                objColdetails.Mandatory = true;
                objColdetails.HeaderText = GlobalPref.GetResourceValueResx("lblDepositedIn");
                objColdetails.ColumnType = GridColumnType.Comboxbox;
                objColdetails.DataType = ColumnDataType.NumericInt;
                objColdetails.OptType = OptionControlType.MasterSelectionControl;
                objColdetails.MasterTypeId = Convert.ToInt32(MasterType.Account);
                // Deposited-in uses the same account filter as the exchange account column.
                objColdetails.Filter = "iAccountTypeId=2";
                objColdetails.Width = 150;
                objColdetails.Frozen = false;
                grdInstallment.AddColumnToGrid(objColdetails);

                objColdetails = new GridColumnDetails();
                objColdetails.Mandatory = false;
                objColdetails.ArrayIndex = iddccol++;
                objColdetails.Name = "iTransactionId";
                objColdetails.HeaderText = "Transaction Id";
                objColdetails.ColumnType = GridColumnType.TextBox;
                objColdetails.DataType = ColumnDataType.NumericLong;
                objColdetails.Width = 150;
                // Transaction id, reference and voucher number are hidden read-only columns. They
                // carry saved identities through rebuilds and into the save.
                objColdetails.Hidden = true;
                objColdetails.Frozen = false;
                objColdetails.ReadOnly = true;
                grdInstallment.AddColumnToGrid(objColdetails);

                objColdetails = new GridColumnDetails();
                objColdetails.Mandatory = false;
                objColdetails.ArrayIndex = iddccol++;
                objColdetails.Name = "iRef";
                objColdetails.HeaderText = "Ref Id";
                objColdetails.ColumnType = GridColumnType.TextBox;
                objColdetails.DataType = ColumnDataType.NumericLong;
                objColdetails.Width = 150;
                objColdetails.Hidden = true;
                objColdetails.Frozen = false;
                objColdetails.ReadOnly = true;
                grdInstallment.AddColumnToGrid(objColdetails);

                objColdetails = new GridColumnDetails();
                objColdetails.Mandatory = false;
                objColdetails.ArrayIndex = iddccol++;
                objColdetails.Name = "sVoucherNo";
                objColdetails.HeaderText = "Voucher No.";
                objColdetails.ColumnType = GridColumnType.TextBox;
                objColdetails.DataType = ColumnDataType.String;
                objColdetails.Width = 150;
                objColdetails.Hidden = true;
                objColdetails.Frozen = false;
                objColdetails.ReadOnly = true;
                grdInstallment.AddColumnToGrid(objColdetails);

                objColdetails = new GridColumnDetails();
                objColdetails.ArrayIndex = iddccol++;
                objColdetails.Name = "bBrs";
                objColdetails.HeaderText = "BRS Status";
                objColdetails.ColumnType = GridColumnType.CheckBox;
                objColdetails.DataType = ColumnDataType.CheckBoxType;
                objColdetails.Width = 150;
                // The BRS column is read-only. Its value comes from saved data, and only a rebuild
                // of a loaded deal copies it forward.
                objColdetails.ReadOnly = true;
                grdInstallment.AddColumnToGrid(objColdetails);

                grdInstallment.ShowSerialNumber = true;
                // Rows come only from the installment count, never from the user.
                grdInstallment.AllowUserToAddRows = false;
                // CellEnter fills derived values into the cell being entered, and CellLeave
                // balances the last row after an EMI edit.
                grdInstallment.CellEnter += new FGrid.CellEnterEventHandler(grdInstallment_CellEnter);
                grdInstallment.CellLeave += new FGrid.CellLeaveEventHandler(grdInstallment_CellLeave);

                // The returned next index is not kept; FillInstallmentDetails builds its rows from
                // Columns.Count instead.
                CreateGridBodyFields(m_arrEFVWVoucherFields, grdInstallment, iddccol, false);
                // Ten empty rows stand in until the first fill replaces the source.
                grdInstallment.GridRows = 10;
                grdInstallment.DataBind();
            }
            catch (Exception eis)
            {
                MessageBox.Show(eis.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Fills derived cells when the user enters them. This applies to every row except the
        /// last, which grdInstallment_CellLeave balances.
        /// </summary>
        void grdInstallment_CellEnter(object Sndr, FGrid.CellEnterEventArgs e)
        {
            try
            {
                decimal dInterestAmount = 0;
                decimal dTotalEmi = 0;
                int iRowCount = 1;
                if (!string.IsNullOrEmpty(txtInterestAmount.Text))
                    dInterestAmount = Convert.ToDecimal(txtInterestAmount.Text);

                // The count box, not the grid, gives n, and a blank box means 1.
                if (!string.IsNullOrEmpty(txtNoInstallment.Text))
                    iRowCount = Convert.ToInt32(txtNoInstallment.Text);

                // Per-row interest divides by the count in txtNoInstallment, not by the grid row
                // count.
                dInterestAmount = dInterestAmount / iRowCount;

                if (e.RowIndex < iRowCount - 1)
                {
                    // A blank EMI cell is filled with the standard installment amount.
                    if (string.Compare(e.ColumnName, "dTotalEmi") == 0)
                    {
                        // GetText returns the cell's shown content. A null there would throw on
                        // ToString and end up in the catch.
                        object objValue = grdInstallment.GetText(e.RowIndex, "dTotalEmi");
                        if (!string.IsNullOrEmpty(objValue.ToString()))
                            dTotalEmi = Convert.ToDecimal(objValue);
                        else if (!string.IsNullOrEmpty(txtInstallmentAmt.Text))
                            dTotalEmi = Convert.ToDecimal(txtInstallmentAmt.Text);
                        grdInstallment.SetCellText(e.RowIndex, "dTotalEmi", dTotalEmi);
                    }
                    else if (string.Compare(e.ColumnName, "dPrincipleAmount") == 0)
                    {
                        // Principal is basic/n minus the shortfall of this row's EMI below the
                        // standard installment. With basic 12000, n 12, standard 1010 and the EMI
                        // edited to 960: 1000 − 50 = 950. An EMI above the standard leaves the
                        // principal at basic/n.
                        decimal dInstallmentBasic = 0;
                        decimal dPrincipleAmount = 0;
                        decimal dDiff = 0;

                        dTotalEmi = 0;

                        object objValue = grdInstallment.GetText(e.RowIndex, "dTotalEmi");

                        if (!string.IsNullOrEmpty(objValue.ToString()))
                        {
                            dTotalEmi = Convert.ToDecimal(objValue);
                
                            if (!string.IsNullOrEmpty(txtInstallmentAmt.Text))
                                dInstallmentBasic = Convert.ToDecimal(txtInstallmentAmt.Text);

                            if (dTotalEmi < dInstallmentBasic)
                            {
                                dDiff = dInstallmentBasic - dTotalEmi;
                            }
                        }
                        if (!string.IsNullOrEmpty(txtInstallmenBasic.Text))
                            dPrincipleAmount = Convert.ToDecimal(txtInstallmenBasic.Text);

                        dPrincipleAmount = dPrincipleAmount / iRowCount;

                        if (dDiff > 0)
                            dPrincipleAmount = dPrincipleAmount - dDiff;

                        grdInstallment.SetCellText(e.RowIndex, "dPrincipleAmount", dPrincipleAmount.ToString());
                    }
                    else if (string.Compare(e.ColumnName, "dInterestAmount") == 0)
                    {
                        // The interest per row is always the header interest over n, whatever the
                        // row's EMI.
                        grdInstallment.SetCellText(e.RowIndex, "dInterestAmount", dInterestAmount.ToString());
                    }
                    else if (string.Compare(e.ColumnName, "sChequeNo") == 0)
                    {
                        // Cheque numbers of reconciled rows cannot be edited.
                        if (Convert.ToBoolean(grdInstallment.GetText(e.RowIndex, "bBrs")))
                        {
                            // Setting ReadOnly on the event args blocks editing of this cell when
                            // it is entered.
                            e.ReadOnly = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        void ChangeNoOfInstallmentEdit()
        {
            int iNumberOfInsatllments = 0;
            if (!string.IsNullOrEmpty(txtNoInstallment.Text))
                iNumberOfInsatllments = Convert.ToInt32(txtNoInstallment.Text);
            if (iNumberOfInsatllments < m_iBrsCompletdCount)
            {
                System.Windows.MessageBox.Show(GlobalPref.GetResourceValueResx("msgNumberofInstallmentshouldbegreaterthenthechecksreconciled"));
                return;
            }
            decimal dbasicdebitval = 0;
            if (!string.IsNullOrEmpty(txtInstallmenBasic.Text))
                dbasicdebitval = Convert.ToDecimal(txtInstallmenBasic.Text);

            decimal dBrsCompletdTotEMIVal = GetCompletdBRSStatus();
            decimal dOtherInstallmentAmount = (dbasicdebitval - dBrsCompletdTotEMIVal) / (iNumberOfInsatllments - m_iBrsCompletdCount);

            for (int i = 0; i < grdInstallment.GridRows; i++)
            {
                if (i > iNumberOfInsatllments)
                {
                    grdInstallment.SetCellText(i, "dTotalEmi", dOtherInstallmentAmount.ToString());
                }
            }
        }

        decimal GetCompletdBRSStatus()
        {
            decimal dInstallmentAmount = 0;
            try
            {
                if (m_objHpDetails != null)
                {
                    if (m_objHpDetails.objHPInstallmentStruct != null)
                    {
                        if (m_objHpDetails.objHPInstallmentStruct.HPInstallmentDetailsStruct != null)
                        {
                            for (int i = 0; i < m_objHpDetails.objHPInstallmentStruct.HPInstallmentDetailsStruct.Length; i++)
                            {
                                if (m_objHpDetails.objHPInstallmentStruct.HPInstallmentDetailsStruct[i].BRS)
                                {
                                    dInstallmentAmount = m_objHpDetails.objHPInstallmentStruct.HPInstallmentDetailsStruct[i].InstallmentAmount;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return dInstallmentAmount;
        }

        /// <summary>
        /// After an EMI edit in any row except the last, the last row absorbs the difference so the
        /// EMI column still totals n × standard.
        /// </summary>
        void grdInstallment_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
            int iRowCount = 1;
            if (!string.IsNullOrEmpty(txtNoInstallment.Text))
                iRowCount = Convert.ToInt32(txtNoInstallment.Text);

            // Only EMI edits in rows before the last start the balancing; an edit in the last row
            // stays as typed.
            if (e.ColumnName == "dTotalEmi" && e.RowIndex < iRowCount - 1)
            {
                decimal ddinstallmenttotemiamount= 0;
                decimal dLeaveTotEmiValue = 0;
                decimal dDifferenceAmount = 0;
                decimal dddisntallmentbasicdebit = 0;
                decimal dDiffInstallmentPrincipleAmount = 0;
                decimal dDifferenceInstallmentAmount=0;

                if (!string.IsNullOrEmpty(txtInstallmentAmt.Text))
                    dddisntallmentbasicdebit = Convert.ToDecimal(txtInstallmentAmt.Text);

                // Sums the EMI cells of the first n − 1 rows and skips blank cells.
                for (int i = 0; i < iRowCount - 1; i++)
                {
                    object objValue = grdInstallment.GetText(i, "dTotalEmi");
                    if (!string.IsNullOrEmpty(objValue.ToString()))
                        ddinstallmenttotemiamount = ddinstallmenttotemiamount + Convert.ToDecimal(objValue);
                }

                // This is the shortfall of the first n − 1 rows against the standard. For n 12,
                // standard 1010 and one row changed to 960: 11 × 1010 − 11060 = 50.
                dLeaveTotEmiValue = (iRowCount - 1) * dddisntallmentbasicdebit - ddinstallmenttotemiamount;

                if (!string.IsNullOrEmpty(txtInstallmentAmt.Text))
                    dDifferenceInstallmentAmount = Convert.ToDecimal(txtInstallmentAmt.Text);
                
                // The last EMI becomes standard + shortfall: 1010 + 50 = 1060. The column total is
                // then 11060 + 1060 = 12120 = 12 × 1010. With a standard of 0, the last EMI is
                // written as 0.
                if (dDifferenceInstallmentAmount > 0)
                    dDifferenceInstallmentAmount = dDifferenceInstallmentAmount + dLeaveTotEmiValue;
                
                // The last row's EMI is replaced even when the user had typed a value into it.
                grdInstallment.SetCellText(iRowCount - 1, "dTotalEmi", dDifferenceInstallmentAmount);

                if (!string.IsNullOrEmpty(txtInstallmenBasic.Text))
                    dDiffInstallmentPrincipleAmount = Convert.ToDecimal(txtInstallmenBasic.Text);
                
                // The last principal is basic/n plus whatever the last EMI exceeds the standard
                // by: 1000 + 50 = 1050.
                dDiffInstallmentPrincipleAmount = dDiffInstallmentPrincipleAmount / iRowCount;

                if (dDifferenceInstallmentAmount > dddisntallmentbasicdebit)
                    dDifferenceAmount = dDifferenceInstallmentAmount - dddisntallmentbasicdebit;
                if (dDiffInstallmentPrincipleAmount > 0)
                    dDiffInstallmentPrincipleAmount = dDiffInstallmentPrincipleAmount + dDifferenceAmount;

                // The principal cell is written as text, while the EMI cell above got a decimal.
                grdInstallment.SetCellText(iRowCount - 1, "dPrincipleAmount", dDiffInstallmentPrincipleAmount.ToString());
            }
        }

        /// <summary>
        /// An advance above the hire amount disables OK until a valid value is entered. An advance
        /// equal to the hire hides the installment tab, since nothing is left to finance. Otherwise
        /// the remaining hire goes to the balance label and to the basic, without deducting
        /// exchange here. The advance goes to the advance balance, which CalculatePickAmount then
        /// reduces by the payments. For hire 50000 and advance 10000 with 6000 allocated, the
        /// balance is 40000, the basic 40000 and the advance balance 4000.
        /// </summary>
        void txtAdvance_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // A blank advance keeps the previously cached value.
                if (!string.IsNullOrEmpty(txtAdvance.Text))
                    m_dAdvanceAmount = Convert.ToDecimal(txtAdvance.Text);

                // A blank hire box skips both comparisons. OK is enabled again, and the labels use
                // the cached hire amount.
                if (!string.IsNullOrEmpty(txtHireAmount.Text))
                {
                    m_dHireAmount = Convert.ToDecimal(txtHireAmount.Text);
                    if (m_dAdvanceAmount > Convert.ToDecimal(txtHireAmount.Text))
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("msgAdvanceamountshouldnotexceedHireamount"));
                        // Returning here leaves the labels, the basic and the balance showing the
                        // previous advance, while OK stays disabled.
                        btnOk.IsEnabled = false;
                        return;
                    }
                    else
                    {
                        if (m_dAdvanceAmount == Convert.ToDecimal(txtHireAmount.Text))
                        {
                            // Hidden stops the tab header from showing but keeps its space in the
                            // header row.
                            tiInstallmentHead.Visibility = Visibility.Hidden;
                        }
                        else if (m_dAdvanceAmount < Convert.ToDecimal(txtHireAmount.Text))
                        {
                            tiInstallmentHead.Visibility = Visibility.Visible;
                        }
                    }
                }
                btnOk.IsEnabled=true;
                lblTotalBlanceShow.Content = (m_dHireAmount - m_dAdvanceAmount).ToString();
                lblBalanceShow.Content = m_dAdvanceAmount.ToString();
                txtInstallmenBasic.Text = (m_dHireAmount - m_dAdvanceAmount).ToString();

                CalculatePickAmount();
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

       

        /// <summary>
        /// Validates the dialog and, only when every check passes, stores the collected data in
        /// m_HPHeader for the HPData property. It returns false after showing a message for the
        /// first failed check.
        /// </summary>
        bool SaveHirePurchageSale()
        {
            // The advance balance must not be above 0, meaning the whole advance has to be split
            // among the payment rows and external finance before saving. A blank label counts as
            // 0.
            lblBalanceShow.Content = lblBalanceShow.Content.ToString() == string.Empty ? "0" : lblBalanceShow.Content.ToString();
            if (Convert.ToDecimal(lblBalanceShow.Content.ToString()) > 0)
            {
                FMessageBox.Show( GlobalPref.GetResourceValueResx("msgAdvanceBalanceCannotBeGreaterThanZero"), GlobalPref.GetResourceValueResx("HirePurchae"), MessageBoxButton.OK);
                return false;
            }
            
            #region Declarations and initilazation
            // bFlag is the pass/fail signal passed by ref through the Get* helpers, which set it
            // before the save tests it.
            bool bFlag = false;
            m_iErrorNo = 1;

            // A new HPData is built on every attempt; m_HPHeader receives it only at the end.
            HPData objDetails = new HPData();
            objDetails.UserId = GlobalPref.iUserId;
            objDetails.CardReceiptVoucherId = m_iCardReceipt;
            objDetails.ChequeReceiptVoucherId = m_iChequeReceipt;
            objDetails.CashReceiptVoucherId = m_iCashReceipt;
            objDetails.GifCouponReceiptVoucherId = m_iGifCouponReceipt;
            objDetails.GiftCardReceiptVoucherId = m_iGiftCardReceipt;
            objDetails.ExternalFinanceVoucherId = m_iExternalFinance;
            objDetails.ExchangeDetailsVoucherId = m_iExchangeDetails;
            objDetails.IntrestDetailsVoucherId = m_iIntrestDetails;
            objDetails.CustomerId = m_iCustomerAcctId;
            objDetails.GiftCardAccount = m_iGiftCardAccount;
            objDetails.GiftCouponAccount = m_iGiftCouponAccount;
            objDetails.iCurrencyId = m_iCurrencyId;
            // The master type id comes from the AssetPurchase preference category, not from the
            // hire purchase one.
            objDetails.iMasterTypeId = global::System.Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.AssetPurchase, (int)global::Focus.TranSettings.DataStructs.AssetPurchasePref.dwAssetPurchasedRegisterId));

            objDetails.iTagId = m_iTagId;
            // For an edited deal, the saved reference is carried into the new data.
            if (m_iHirePurchaseId > 0)
            {
                objDetails.iRef = m_objHpDetails.iRef;
            }
            #endregion

            #region Main HPDetails
            try
            {
                // An empty hire box fails first and brings the advance tab (index 0) forward.
                if (string.IsNullOrEmpty(txtHireAmount.Text))
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterHireAmt"), GlobalPref.GetResourceValueResx("tItemHPAdvaneDetHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    tabHirePurchase.SelectedIndex = 0;
                    return false;
                }
                // Zero for a new deal; otherwise the id of the loaded deal.
                objDetails.HirePurchaseId = m_iHirePurchaseId;

                // Blank hire or advance boxes are written back as 0 before parsing.
                txtHireAmount.Text = (txtHireAmount.Text == "") ? "0" : txtHireAmount.Text;
                txtAdvance.Text = (txtAdvance.Text == "") ? "0" : txtAdvance.Text;
                objDetails.HirePurchaseAmount = Convert.ToDecimal((txtHireAmount.Text == "") ? "0" : txtHireAmount.Text);
                objDetails.AdavanceAmount = Convert.ToDecimal((txtAdvance.Text == "") ? "0" : txtAdvance.Text);
                objDetails.HeaderId = m_iHeaderId;

                // Hire must exactly equal advance + basic + exchange total, for example 50000 =
                // 10000 + 35000 + 5000.
                if (objDetails.HirePurchaseAmount != Convert.ToDecimal(objDetails.AdavanceAmount + Convert.ToDecimal((txtInstallmenBasic.Text == string.Empty ? "0" : txtInstallmenBasic.Text)) + (decimal)grdExchange.GetTotal("dExchangeAmount")))
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgHireAmountshouldbeequaltoTotalAmount"), GlobalPref.GetResourceValueResx("tItemHPAdvaneDetHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }

                objDetails.ExternalFinance = chkExternalFinance.IsChecked == true ? true : false;
                // With external finance checked, every field of that group is required.
                if (objDetails.ExternalFinance)
                {
                   // On the first missing field the helper shows its message and returns null with
                   // bFlag false. Either signal stops the save.
                   objDetails.HPExternalFinance = GetHPExternalFinanceDetails(ref bFlag);
                   if (objDetails.HPExternalFinance == null)
                       return false;
                   if (!bFlag)
                        return false;
                }
                else
                {
                    HPExternalFinance objHPExternalFinance = new HPExternalFinance();
                    if(objHPExternalFinance != null)
                    m_lstExternalFinanceDeleted.Add(new HPMarkDeleted() { TransactionId = objHPExternalFinance.TransactionId, VoucherNumber = objHPExternalFinance.VoucherNo });                  
                }
                // bFlag is reassigned here from the down payment rows; GetHPDownPaymentData
                // describes when it keeps its incoming value.
                objDetails.listHPDownPaymentStruct = GetHPDownPaymentData(ref bFlag);

                // A false flag stops the save without a further message here.
                if (bFlag == false)
                    return false;

                objDetails.DeletedDownpaymentDetails = m_lstDownPaymentDeleted.ToArray();
                objDetails.listHPExchangeStruct = GetHPExchangeDetails();
                objDetails.DeletedExchangeDetails = m_lstExchangeDeleted.ToArray();
                int iCount = objDetails.listHPExchangeStruct.Count;

                // Installment data is gathered only when something is left to finance. An advance
                // covering the whole hire skips this block.
                if (!string.IsNullOrEmpty(txtInstallmenBasic.Text))
                {
                    if (Convert.ToDecimal(txtInstallmenBasic.Text) > 0)
                    {
                        // The header must be built first, because the details are attached to the
                        // object it returns.
                        objDetails.objHPInstallmentStruct = GetHPInstallment(ref bFlag);
                        if (bFlag == false)
                            return false;

                        objDetails.objHPInstallmentStruct.HPInstallmentDetailsStruct = GetHPInstallmentDetails(ref bFlag).ToArray();
                        if (bFlag == false)
                            return false;

                        if (m_lstInstallmentDeleted != null && m_lstInstallmentDeleted.Count > 0)
                        {
                            // Installment deletion markers are attached only when there are some;
                            // otherwise the field keeps its default.
                            objDetails.DeletedInstalmentDetails = m_lstInstallmentDeleted.ToArray();
                        }

                        // A non-zero basic needs at least one installment row.
                        if (objDetails.objHPInstallmentStruct.HPInstallmentDetailsStruct == null || objDetails.objHPInstallmentStruct.HPInstallmentDetailsStruct.Length == 0)
                        {
                            // The installment tab is brought forward so the user can enter the
                            // missing rows.
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterIntallDet"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            tabHirePurchase.SelectedIndex = 2;
                            return false;
                        }

                    }
                }
                // m_HPHeader is replaced only on success, so a failed save leaves HPData as it
                // was.
                m_HPHeader = objDetails;
            }
            catch (Exception objException)
            {
                // Unexpected errors, such as text in a numeric box, are shown, and the dialog
                // stays open because false is returned.
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("WndHirePurchaseSale"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            finally
            {
            }
            #endregion
            return true;
        }

        /// <summary>
        /// Reads the external finance group into an HPExternalFinance and reports success through
        /// bFlag and a non-null result. For a loaded deal whose bank Tag holds the saved
        /// transaction id, that id and the voucher number in the approval box's Tag are copied into
        /// the result. The values of the generated voucher fields are collected last.
        /// </summary>
        HPExternalFinance GetHPExternalFinanceDetails(ref bool bFlag)
        {
            HPExternalFinance objHPExternalFinance = new HPExternalFinance();
            try
            {
                if (ocExternalFinanceBank.Tag != null)
                {
                    // GetType() == typeof(int) matches only a boxed int. The VWVoucherFields tag
                    // set by CreateExtraFields is skipped, and a tag set by SetData passes only
                    // when its runtime type is int.
                    if (ocExternalFinanceBank.Tag.GetType() == typeof(int))
                    {
                        objHPExternalFinance.TransactionId = Convert.ToInt64(ocExternalFinanceBank.Tag);
                        objHPExternalFinance.VoucherNo = Convert.ToString(txtApprovalNo.Tag);
                    }
                }
                // Checks run in the order bank, approval number, contact number, contact name,
                // amount. Each stops at the first missing value, with bFlag false and a null
                // result.
                if (ocExternalFinanceBank.SelectedID>0)
                {
                    // Book holds the id of the selected bank account.
                    objHPExternalFinance.Book = ocExternalFinanceBank.SelectedID;
                }
                else
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectFinanceBank"), GlobalPref.GetResourceValueResx("tItemHPAdvaneDetHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    bFlag = false;
                    return null;
                }
                if (!string.IsNullOrEmpty(txtApprovalNo.Text))
                {
                    objHPExternalFinance.ApprovalNumber = txtApprovalNo.Text;

                }
                else
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterApprovalNo"), GlobalPref.GetResourceValueResx("tItemHPAdvaneDetHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    bFlag = false;
                    return null;
                }
                if (!string.IsNullOrEmpty(txtContactPersonNo.Text))
                {
                    objHPExternalFinance.ContactNumber = txtContactPersonNo.Text;
                }
                else
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterContactNo"), GlobalPref.GetResourceValueResx("tItemHPAdvaneDetHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    bFlag = false;
                    return null;
                }
                if (!string.IsNullOrEmpty(txtContactPersonName.Text))
                {
                    objHPExternalFinance.ContactPersonName = txtContactPersonName.Text;
                }
                else
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterContactName"), GlobalPref.GetResourceValueResx("tItemHPAdvaneDetHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    bFlag = false;
                    return null;
                }
                if (!string.IsNullOrEmpty(txtEFAmount.Text))
                {
                    // Non-numeric amount text throws; the catch reports it and returns null with
                    // bFlag false.
                    objHPExternalFinance.ExternalFinanceAmount = Convert.ToDecimal(txtEFAmount.Text);
                }
                else
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterFinanceAmt"), GlobalPref.GetResourceValueResx("tItemHPAdvaneDetHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    bFlag = false;
                    return null;
                }

                // Values of the dynamic voucher fields in grdExternalHP are carried with the
                // record as id/name/tag entries.
                IdNameTag[] objIdNameTag = GetSetDataFromAllControls.GetDatafromControls(grdExternalHP).ToArray();
                objHPExternalFinance.ObjNameTag = objIdNameTag;
                bFlag = true;
                return objHPExternalFinance;
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemHPAdvaneDetHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                bFlag = false;
                return null;
            }
        }

        /// <summary>
        /// Builds one HPExchange per grid row, up to GridRows, from the fixed columns, plus an
        /// id/name/tag entry for each column. On error it shows the message and returns the rows
        /// built so far.
        /// </summary>
        List<HPExchange> GetHPExchangeDetails()
        {
            List<HPExchange> objList = new List<HPExchange>();

            try
            {

                // A grid whose source was never set gives an empty list.
                if (grdExchange.ArrayDataSource != null)
                {
                    HPExchange objHPExchange;
                    List<IdNameTag> objHPCust = new List<IdNameTag>();
                    for (int j = 0; j < grdExchange.GridRows; j++)
                    {
                        objHPCust = new List<IdNameTag>();
                        objHPExchange = new HPExchange();
                        for (int i = 0; i < grdExchange.Columns.Count; i++)
                        { 
                            IdNameTag objNameTag = new IdNameTag();
                            // The raw cell content decides whether a fixed column is handled at
                            // all; ids are read separately with GetValue.
                            object objValue = grdExchange[j, i];
                            string strColumnsName = grdExchange.Columns[i].Name;
                            if (string.Compare(strColumnsName, "iExchangeAccountId") == 0
                                || string.Compare(strColumnsName, "iProduct") == 0
                                || string.Compare(strColumnsName, "dQuantity") == 0
                                || string.Compare(strColumnsName, "dExchangeAmount") == 0
                                || string.Compare(strColumnsName, "bDeleted") == 0)
                            {
                                // A null cell in a fixed column gets no tag entry; every other
                                // column always gets one.
                                if (objValue != null)
                                {
                                    if (string.Compare(strColumnsName, "iExchangeAccountId") == 0)
                                    {
                                        // A zero account makes continue skip this column only. The
                                        // row is still added, with ExchangeAccountId left at its
                                        // default and no tag entry for the account.
                                        if (grdExchange.GetValue(j, i) == 0)
                                            continue;
                                        else
                                            objHPExchange.ExchangeAccountId = grdExchange.GetValue(j, i);
                                    }
                                    else if (string.Compare(strColumnsName, "iProduct") == 0)
                                    {
                                        // Account and product take the id behind the cell, while
                                        // quantity and amount parse the cell content.
                                        objHPExchange.ProductId = grdExchange.GetValue(j, i);
                                    }
                                    else if (string.Compare(strColumnsName, "dQuantity") == 0)
                                    {
                                        objHPExchange.Quantity = Convert.ToDecimal(grdExchange[j, i]);
                                    }
                                    else if (string.Compare(strColumnsName, "dExchangeAmount") == 0)
                                    {
                                        objHPExchange.ExchangeAmount = Convert.ToDecimal(grdExchange[j, i]);
                                    }

                                    objNameTag = new IdNameTag();
                                    objNameTag.Name = strColumnsName;
                                    if (grdExchange.GetValue(j, i) == -1)
                                    {
                                        objNameTag.Tag = grdExchange[j, i];
                                    }
                                    else
                                    {
                                        objNameTag.Tag = grdExchange.GetValue(j, i);
                                    }

                                    if (grdExchange.Columns[i].Tag != null)
                                    {
                                        if (grdExchange.Columns[i].Tag is VWVoucherFields)
                                        {
                                            // The tag entry links the value to its voucher field
                                            // id when the column carries one.
                                            objNameTag.ID = (grdExchange.Columns[i].Tag as VWVoucherFields).iFieldId;
                                            objNameTag.VWVoucherFields = grdExchange.Columns[i].Tag;
                                        }
                                    }
                                    objHPCust.Add(objNameTag);
                                }
                            }
                            else
                            {
                                objNameTag = new IdNameTag();
                                objNameTag.Name = strColumnsName;
                                if (grdExchange.GetValue(j, i) == -1)
                                {
                                    objNameTag.Tag = grdExchange[j, i];
                                }
                                else
                                {
                                    objNameTag.Tag = grdExchange.GetValue(j, i);
                                }

                                if (grdExchange.Columns[i].Tag != null)
                                {
                                    if (grdExchange.Columns[i].Tag is VWVoucherFields)
                                    {
                                        objNameTag.VWVoucherFields = grdExchange.Columns[i].Tag;
                                        objNameTag.ID = (grdExchange.Columns[i].Tag as VWVoucherFields).iFieldId;
                                    }
                                }
                                objHPCust.Add(objNameTag);
                            }
                        }
                        objHPExchange.ObjNameTag = objHPCust.ToArray();
                        objList.Add(objHPExchange);
                    }
                }
                return objList;
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("WndHirePurchaseSale"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return objList;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Copies the installment header. Values are read before the checks, so more than 255
        /// installments makes Convert.ToByte throw, and the catch returns the partly filled object
        /// with bFlag false.
        /// </summary>
        HPInstallment GetHPInstallment(ref bool bFlag)
        {
            HPInstallment objHPInstallment = new HPInstallment();
            try
            {
                // The interest type index is stored as a byte. A combo with nothing selected gives
                // -1, which throws here, and the catch fails the save.
                objHPInstallment.InterestType = Convert.ToByte(CmbInterestType.SelectedIndex);
                if (!string.IsNullOrEmpty(txtInterestRate.Text))
                    objHPInstallment.InterestRate = Convert.ToDecimal(txtInterestRate.Text);
                else
                    objHPInstallment.InterestRate = 0;
                if (!string.IsNullOrEmpty(txtInstallmenBasic.Text))
                    objHPInstallment.InstallmentBasic = Convert.ToDecimal(txtInstallmenBasic.Text);
                else
                    objHPInstallment.InstallmentBasic = 0;
                if (!string.IsNullOrEmpty(txtInterestAmount.Text))
                    objHPInstallment.InterestAmount = Convert.ToDecimal(txtInterestAmount.Text);
                else
                    objHPInstallment.InterestAmount = 0;
                if (!string.IsNullOrEmpty(txtNoInstallment.Text))
                    objHPInstallment.NoofInstallments = Convert.ToByte(txtNoInstallment.Text);
                else
                    objHPInstallment.NoofInstallments = 0;
                if (!string.IsNullOrEmpty(txtInstallmentAmt.Text))
                    objHPInstallment.InstallmentAmount = Convert.ToDecimal(txtInstallmentAmt.Text);
                else
                    objHPInstallment.InstallmentAmount = 0;
                objHPInstallment.StartingDate = fdpStartingDt.Date;
                // The mode index is stored as it is, and SetData later puts it straight back into
                // CmbDatetype.
                objHPInstallment.RecurringFrequencyType = Convert.ToByte(CmbDatetype.SelectedIndex);
                objHPInstallment.RecurringFrequencyValue = GetRecursionData(Convert.ToInt32(CmbDatetype.SelectedIndex));
                // The header cheque number is stored as text, while the grid's cheque column is
                // numeric.
                objHPInstallment.InstallmentChequeNumber = txtChequqNo.Text;
                objHPInstallment.InstallmentEcs = chkEcs.IsChecked == true ? true : false;

                // The recurrence mode, drawn-on text and deposited-in account are required here.
                // Interest type and rate are checked only in IsvalidDataInstallment, before Go.
                if (CmbDatetype.SelectedIndex <= 0)
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectRecursionType"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    bFlag = false;
                    return null;
                }
                if (optDrawnOn.Text != "")
                {
                    objHPInstallment.InstallmentDrawnOn = optDrawnOn.Text;
                }
                else
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterDrawnOn"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    bFlag = false;
                    return null;
                }
                if (optDepositedIn.SelectedID > 0)
                {
                    objHPInstallment.InstallmentDepositeIn = optDepositedIn.SelectedID;
                }
                else
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectDepositeIn"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    bFlag = false;
                    return null;
                }
                // InstallmentAutoFill stores the checked state of "Do not auto fill" unchanged.
                objHPInstallment.InstallmentAutoFill = chkDoNotAutoFill.IsChecked == true ? true : false;
                bFlag = true;
                return objHPInstallment;
            }
            catch (Exception objException)
            {
                // The partly filled object is returned with bFlag false, and the save stops on the
                // flag.
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                bFlag = false;
                return objHPInstallment;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Runs before Go, checking in this order and stopping at the first failure. A combo with
        /// nothing selected has SelectedIndex -1, which Convert.ToByte rejects with an exception;
        /// the catch reports it and returns false.
        /// </summary>
        bool IsvalidDataInstallment()
        {
            try
            {
                if (Convert.ToByte(CmbInterestType.SelectedIndex) <= 0)
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectInterestType"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }

                if (string.IsNullOrEmpty(txtInterestRate.Text))
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterInterestRate"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }

                if (string.IsNullOrEmpty(txtNoInstallment.Text))
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterNoofInstallments"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }

                // A starting date of 0 or less counts as not chosen.
                if (fdpStartingDt.Date <= 0)
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectStartingdate"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }

                if (Convert.ToByte(CmbDatetype.SelectedIndex) <= 0)
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectRecurrencefrequecy"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }

                // Only emptiness is checked here; the value is parsed later by the date and
                // interest code.
                if (string.IsNullOrEmpty(txtNoDays.Text))
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterRecurrencefrequencyvalue"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }

                // A cheque number is required unless ECS is checked.
                if (chkEcs.IsChecked == false && string.IsNullOrEmpty(txtChequqNo.Text))
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterChequenumber"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }

                if (optDrawnOn.Text == "")
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectDepositeIn"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
                if (optDepositedIn.SelectedID <= 0)
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectDepositeIn"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds one HPInstallmentDetails per row, up to GetLastEditRowIndex. Each row needs a
        /// date, a positive principal, a positive interest, a cheque number unless ECS is checked,
        /// a drawn-on text and a deposited-in account. The first failure clears the list and sets
        /// bFlag false.
        /// </summary>
        List<HPInstallmentDetails> GetHPInstallmentDetails(ref bool bFlag)
        {
            List<HPInstallmentDetails> objList = new List<HPInstallmentDetails>();
            try
            {

                if (grdInstallment.ArrayDataSource != null)
                {
                    HPInstallmentDetails objHPInstallmentDetails;
                    List<IdNameTag> objHPCust = new List<IdNameTag>();
                    // GetLastEditRowIndex is evaluated again on each pass, and rows beyond it are
                    // not saved.
                    for (int j = 0; j < grdInstallment.GetLastEditRowIndex(); j++)
                    {
                        objHPCust = new List<IdNameTag>();
                        objHPInstallmentDetails = new HPInstallmentDetails();
                        for (int i = 0; i < grdInstallment.Columns.Count; i++)
                        {
                            IdNameTag objNameTag = new IdNameTag();
                            object objValue = grdInstallment[j, i];
                            string strColumnsName = grdInstallment.Columns[i].Name;
                            if (string.Compare(strColumnsName, "iInstallmentDate") == 0
                                || string.Compare(strColumnsName, "dTotalEmi") == 0
                                || string.Compare(strColumnsName, "dPrincipleAmount") == 0
                                || string.Compare(strColumnsName, "dInterestAmount") == 0
                                || string.Compare(strColumnsName, "sChequeNo") == 0
                                || string.Compare(strColumnsName, "sDrawnOn") == 0
                                || string.Compare(strColumnsName, "iDepositeIn") == 0
                                || string.Compare(strColumnsName, "sVoucherNo") == 0
                                || string.Compare(strColumnsName, "iTransactionId") == 0
                                || string.Compare(strColumnsName, "iRef") == 0)
                            {
                                // A null cell in a fixed column is skipped entirely. Its check
                                // does not run and the detail keeps that property's default.
                                if (objValue != null)
                                {
                                    if (string.Compare(strColumnsName, "iInstallmentDate") == 0)
                                    {
                                        // The date uses GetValue, the numeric date behind the
                                        // cell.
                                        objHPInstallmentDetails.InstallmentDate = grdInstallment.GetValue
                                            (j, i);
                                        if (objHPInstallmentDetails.InstallmentDate <= 0)
                                        {
                                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterInstallDate"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            objList.Clear();
                                            bFlag = false;
                                            return objList;
                                        }
                                    }
                                    else if (string.Compare(strColumnsName, "dTotalEmi") == 0)
                                    {
                                        // The EMI is stored as it stands and has no check of its
                                        // own.
                                        objHPInstallmentDetails.TotalEmi = Convert.ToDecimal
                                            (grdInstallment[j,i]);
                                    }
                                    else if (string.Compare(strColumnsName, "dPrincipleAmount") == 0)
                                    {
                                        objHPInstallmentDetails.PrincipleAmount = Convert.ToDecimal
                                            (grdInstallment[j, i]);
                                        if (objHPInstallmentDetails.PrincipleAmount <= 0)
                                        {
                                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterInstallAmt"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            objList.Clear();
                                            bFlag = false;
                                            return objList;
                                        }
                                    }
                                    else if (string.Compare(strColumnsName, "dInterestAmount") == 0)
                                    {
                                        objHPInstallmentDetails.InterestAmount = Convert.ToDecimal
                                            (grdInstallment[j, i]);
                                        // A zero interest rate gives zero interest per row, which
                                        // this check rejects.
                                        if (objHPInstallmentDetails.InterestAmount <= 0)
                                        {
                                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterInterestAmt"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            objList.Clear();
                                            bFlag = false;
                                            return objList;
                                        }
                                    }
                                    else if (string.Compare(strColumnsName, "sChequeNo") == 0)
                                    {
                                        objHPInstallmentDetails.InstallmentChequeNumber = Convert.ToString
                                            (grdInstallment[j, i]);
                                        if (chkEcs.IsChecked != true && string.IsNullOrEmpty(objHPInstallmentDetails.InstallmentChequeNumber))
                                        {
                                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterInstalCheqNo"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            objList.Clear();
                                            bFlag = false;
                                            return objList;
                                        }
                                    }
                                    else if (string.Compare(strColumnsName, "sDrawnOn") == 0)
                                    {
                                        // A cell holding only spaces counts as empty.
                                        objHPInstallmentDetails.DrawnOn = ((grdInstallment[j, i]).ToString().Trim().Length == 0) ? "" : Convert.ToString(grdInstallment[j, i]);
                                        if (objHPInstallmentDetails.DrawnOn == "")
                                        {
                                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterDrawnOn"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            objList.Clear();
                                            bFlag = false;
                                            return objList;
                                        }
                                    }
                                    else if (string.Compare(strColumnsName, "iDepositeIn") == 0)
                                    {
                                        objHPInstallmentDetails.Book = grdInstallment.GetValue(j, i);
                                        if (objHPInstallmentDetails.Book <= 0)
                                        {
                                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectDepositeIn"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            objList.Clear();
                                            bFlag = false;
                                            return objList;
                                        }
                                    }
                                    else if (string.Compare(strColumnsName, "iTransactionId") == 0)
                                    {
                                        if (grdInstallment.GetValue(j, i) == -1)
                                        {
                                            objHPInstallmentDetails.TransactionId = Convert.ToInt64(grdInstallment[j, i]);
                                        }
                                        else
                                        {
                                            objHPInstallmentDetails.TransactionId = Convert.ToInt64(grdInstallment.GetValue(j, i));
                                        }
                                    }
                                    else if (string.Compare(strColumnsName, "iRef") == 0)
                                    {
                                        if (grdInstallment.GetValue(j, i) == -1)
                                        {
                                            objHPInstallmentDetails.iRef = Convert.ToInt64(grdInstallment[j, i]);
                                        }
                                        else
                                        {
                                            objHPInstallmentDetails.iRef = Convert.ToInt64(grdInstallment.GetValue(j, i));
                                        }
                                    }
                                    else if (string.Compare(strColumnsName, "sVoucherNo") == 0)
                                    {
                                        objHPInstallmentDetails.VoucherNo = Convert.ToString(grdInstallment.GetValue(j, i));
                                    }
                                    // Every handled fixed column also goes into the row's tag list
                                    // under its column name.
                                    objNameTag = new IdNameTag();
                                    objNameTag.Name = strColumnsName;
                                    if (grdInstallment.GetValue(j, i) == -1)
                                    {
                                        objNameTag.Tag = grdInstallment[j, i];
                                    }
                                    else
                                    {
                                        objNameTag.Tag = grdInstallment.GetValue(j, i);
                                    }
                                    if (grdInstallment.Columns[i].Tag != null)
                                    {
                                        if (grdInstallment.Columns[i].Tag is VWVoucherFields)
                                        {
                                            objNameTag.VWVoucherFields = grdInstallment.Columns[i].Tag;
                                            objNameTag.ID = (grdInstallment.Columns[i].Tag as VWVoucherFields).iFieldId;
                                        }
                                    }
                                    objHPCust.Add(objNameTag);
                                }
                            }
                            else
                            {
                                // Extra columns are always tagged. A mandatory one needs non-empty
                                // content or a non-zero id.
                                objNameTag = new IdNameTag();
                                objNameTag.Name = strColumnsName;
                                bool bMandatory = grdInstallment.Columns[i].Mandatory;
                                if (grdInstallment.GetValue(j, i) == -1)
                                {
                                    objNameTag.Tag = grdInstallment[j, i];
                                    if (bMandatory)
                                    {
                                        if (Convert.ToString(objNameTag.Tag) == string.Empty)
                                        {
                                            // This path returns the rows built so far without
                                            // clearing them, but bFlag false stops the save all
                                            // the same.
                                            FMessageBox.Show( GlobalPref.GetResourceValueResx("msgPleaseEnter") + strColumnsName);
                                            bFlag = false;
                                            return objList;
                                        }
                                    }
                                }
                                else
                                {
                                    objNameTag.Tag = grdInstallment.GetValue(j, i);
                                    if (bMandatory)
                                    {
                                        // The cast requires GetValue to return a boxed int here;
                                        // any other type throws and ends up in the catch.
                                        if ((int)objNameTag.Tag == 0)
                                        {
                                            FMessageBox.Show( GlobalPref.GetResourceValueResx("msgPleaseSelect") + strColumnsName);
                                            bFlag = false;
                                            return objList;
                                        }
                                    }
                                }
                                if (grdInstallment.Columns[i].Tag != null)
                                {
                                    if (grdInstallment.Columns[i].Tag is VWVoucherFields)
                                    {
                                        objNameTag.VWVoucherFields = grdInstallment.Columns[i].Tag;
                                        objNameTag.ID = (grdInstallment.Columns[i].Tag as VWVoucherFields).iFieldId;
                                    }
                                }
                                objHPCust.Add(objNameTag);
                            }
                        }
                        objHPInstallmentDetails.ObjNameTag = objHPCust.ToArray();
                        // The row is added only after all of its columns passed.
                        objList.Add(objHPInstallmentDetails);
                    }
                }
                bFlag = true;
                return objList;
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                bFlag = false;
                return objList;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Collects the payment of every ucHirePurchaseCtrl in gdPayment whose payment mode is not
        /// the first item, collapsed controls included. bFlag takes each such control's
        /// CanSaveRecord in turn, so the last one decides. With no such control, bFlag keeps its
        /// incoming value. Payments with PaymentType 0 are left out. On error the result is null.
        /// </summary>
        List<HPDownPayment> GetHPDownPaymentData(ref bool bFlag)
        {
            List<HPDownPayment> objHPDownPayment = new List<HPDownPayment>();
            HPDownPayment objHPDetail;
            try
            {
                for (int i = 0; i < gdPayment.Children.Count; i++)
                {
                    if (gdPayment.Children[i] != null)
                        if (gdPayment.Children[i] is ucHirePurchaseCtrl)
                        {
                            ucHirePurchaseCtrl objHirePurchaseCtrl = (gdPayment.Children[i]) as ucHirePurchaseCtrl;
                            // Index 0 of the payment mode counts as not chosen, so an untouched
                            // control is skipped.
                            if (objHirePurchaseCtrl.cmbPaymentMode.SelectedIndex != 0)
                            {
                                objHPDetail = new HPDownPayment();
                                objHPDetail = objHirePurchaseCtrl.HPDownPaymentData;
                                objHPDetail.VoucherTypeId = objHirePurchaseCtrl.VoucherTypeId;
                                bFlag = objHirePurchaseCtrl.CanSaveRecord;
                                if (objHPDetail != null)
                                {
                                    // A payment with PaymentType 0 is left out even though its
                                    // mode was chosen.
                                    if (objHPDetail.PaymentType > 0)
                                        objHPDownPayment.Add(objHPDetail);
                                }
                                else
                                    MessageBox.Show(" Error in Getting Data from Conrol ");
                            }
                        }
                }
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemHPAdvaneDetHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            return objHPDownPayment;
        }

        /// <summary>
        /// Returns the sum of all payment control amounts plus the external finance amount,
        /// refreshing each control's AdvanceAmount on the way. Cash 6000, card 3000 and external
        /// finance 1000 give 10000. A parse failure shows a message and returns 0.
        /// </summary>
        decimal GetHPDownPaymentTotalAmount()
        {
            decimal dTotalAmount = 0;
            ucHirePurchaseCtrl objucHirePurchaseCtrl;
            try
            {
                for (int i = 0; i < gdPayment.Children.Count; i++)
                {
                    if (gdPayment.Children[i] != null)
                        if (gdPayment.Children[i] is ucHirePurchaseCtrl)
                        {
                            objucHirePurchaseCtrl = (gdPayment.Children[i]) as ucHirePurchaseCtrl;
                            // Each control's AdvanceAmount is refreshed from the advance text, not
                            // from the cached value.
                            objucHirePurchaseCtrl.AdvanceAmount = Convert.ToDecimal(txtAdvance.Text);
                            dTotalAmount = dTotalAmount + objucHirePurchaseCtrl.Amount;
                        }
                }
                // External finance counts toward the advance allocation just like a payment row.
                if (txtEFAmount.Text.Length > 0)
                    dTotalAmount = dTotalAmount + Convert.ToDecimal(txtEFAmount.Text);

                return dTotalAmount;
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemHPAdvaneDetHead"), MessageBoxButton.OK, MessageBoxImage.Error);
                // A failure gives 0, which CalculatePickAmount then treats as nothing allocated.
                return 0;
            }
        }


        /// <summary>
        /// Fetches the voucher fields of a voucher type in the current language. On failure it
        /// shows the message and returns null.
        /// </summary>
        private VWVoucherFields[] GetVoucherFieldsByVoucherType(int iVoucherType)
        {
            VWVoucherFields[] objVWVoucherFields = null;
            try
            {
                // The server call takes the method id, the voucher type and the current language
                // id. ReturnData is cast to the field array, and a result of any other type throws
                // into the catch.
                objVWVoucherFields = (VWVoucherFields[])GlobalPref.CallServeRequest(TransMethods.GetVoucherFields, iVoucherType, CurrentData.get().LanguageId).ReturnData;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, " Error While Getting Document Fields", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return objVWVoucherFields;
        }

        private void txtHirePurchaseId_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                int iID = (sender as FOptionControl).SelectedID;
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("WndHirePurchaseSale"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Adds controls for the external finance voucher fields to grdExternalHP. Fields already
        /// shown (amount, account, approval number, contact person and contact number) only get
        /// their VWVoucherFields stored in the Tag of the fixed control. Standard voucher fields
        /// and hidden fields are skipped.
        /// </summary>
        void CreateExtraFields()
        {
            m_arrEFVWVoucherFields = null;
            m_arrEFVWVoucherFields = GetVoucherFieldsByVoucherType(m_iExternalFinance);
            try
            {
                Label lblEx;
                bool bIsShow = false;
                // A null or empty field list adds nothing.
                if (m_arrEFVWVoucherFields != null && m_arrEFVWVoucherFields.Length > 0)
                {
                    lblEx = new Label();
                    lblEx.Margin = new Thickness(3);
                    lblEx.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;

                    for (int i = 0; i < m_arrEFVWVoucherFields.Length; i++)
                    {
                        // A new label is made for every field, but it joins the grid only for
                        // fields that pass the filter below.
                        lblEx = new Label();

                        // Amount and Account are matched by field id, and the other fixed boxes by
                        // field name.
                        if (m_arrEFVWVoucherFields[i].iFieldId == (int)VTFIELDID.Amount)
                        {
                            txtEFAmount.Tag = m_arrEFVWVoucherFields[i];
                        }
                        else if (m_arrEFVWVoucherFields[i].iFieldId == (int)VTFIELDID.Account)
                        {
                            ocExternalFinanceBank.Tag = m_arrEFVWVoucherFields[i];
                        }
                        else if (string.Compare(m_arrEFVWVoucherFields[i].sFieldName, "sApprovalNumber") == 0)
                        {
                            txtApprovalNo.Tag = m_arrEFVWVoucherFields[i];
                        }
                        else if (string.Compare(m_arrEFVWVoucherFields[i].sFieldName, "sContactPerson") == 0)
                        {
                            txtContactPersonName.Tag = m_arrEFVWVoucherFields[i];
                        }
                        else if (string.Compare(m_arrEFVWVoucherFields[i].sFieldName, "sContactNo") == 0)
                        {
                            txtContactPersonNo.Tag = m_arrEFVWVoucherFields[i];
                        }

                        else if (string.Compare(m_arrEFVWVoucherFields[i].sFieldName, "Debit") != 0 &&
                        string.Compare(m_arrEFVWVoucherFields[i].sFieldName, "Credit") != 0 &&
                        m_arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.Voucher &&
                        m_arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.Amount &&
                        m_arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.Account &&
                        m_arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.Date &&
                        m_arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.Reference &&
                        m_arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.CostCentre &&
                        m_arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.Narration &&
                        m_arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.ExchangeRate &&
                        m_arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.DueDate &&
                        m_arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.InvoiceNumber &&
                        !m_arrEFVWVoucherFields[i].bHidden)
                        {
                            
                            // The caption name is the resource text for the field name when one
                            // exists; otherwise it is the field name itself.
                            string sCaptionName = System.Convert.ToString((GlobalPref.GetResourceValueResx(m_arrEFVWVoucherFields[i].sFieldName) == null) ? (m_arrEFVWVoucherFields[i].sFieldName) : GlobalPref.GetResourceValueResx(m_arrEFVWVoucherFields[i].sFieldName));
                            // This matches when the field is sInvoiceNo and no resource text
                            // replaces the name. Such a field gets the invoice number and is
                            // hidden.
                            if (sCaptionName == "sInvoiceNo")
                            {
                                lblEx.Visibility = Visibility.Hidden;
                            }

                            // Both outcomes of the condition are sCaption, so the label always
                            // shows the field caption.
                            lblEx.Content = bIsShow ? m_arrEFVWVoucherFields[i].sCaption : (((m_arrEFVWVoucherFields[i].iFieldId & (int)VTFIELDID.SystemFields) <= 0) && (m_arrEFVWVoucherFields[i].iDataTypeId != (int)MasterDataType.OptionType || m_arrEFVWVoucherFields[i].iMasterTypeId <= (int)MasterType.Default)) ? m_arrEFVWVoucherFields[i].sCaption : m_arrEFVWVoucherFields[i].sCaption;
                            RowDefinition row;
                            // Fields are placed two per row: label and control in columns 0/2,
                            // then 4/6. The cursor starts at row 2, column 0 and moves before each
                            // placement. So the first field fills the free right half of row 2
                            // beside the amount, the second opens row 3 on the left, the third
                            // takes row 3 on the right, and so on.
                            if (m_iColEHP >= 1)
                            {
                                row = new RowDefinition();
                                row.Height = new GridLength(30, GridUnitType.Pixel);
                                grdExternalHP.RowDefinitions.Add(row);
                                m_iRowEHP++;
                                m_iColEHP = 0;
                            }
                            else
                                m_iColEHP++;

                            Grid.SetRow(lblEx, m_iRowEHP);
                            if (m_iColEHP == 0)
                                Grid.SetColumn(lblEx, 0);
                            else
                                Grid.SetColumn(lblEx, 4);
                            grdExternalHP.Children.Add(lblEx);
                            // The field's data type picks the control; any type not listed becomes
                            // a text box.
                            MasterDataType iDataTypeId = (MasterDataType)m_arrEFVWVoucherFields[i].iDataTypeId;
                            switch (iDataTypeId)
                            {
                                case MasterDataType.CheckBoxType:
                                    {
                                        // A checkbox shows its own caption, so the separate label
                                        // is hidden.
                                        lblEx.Visibility = Visibility.Hidden;
                                        CheckBox objCheckBox = new CheckBox();
                                        objCheckBox.Margin = new Thickness(3);
                                        objCheckBox.Name = m_arrEFVWVoucherFields[i].sFieldName;
                                        // For non-system fields the caption is the resource text.
                                        // A missing resource makes ToString throw, and the catch
                                        // stops adding fields.
                                        objCheckBox.Content = bIsShow ? m_arrEFVWVoucherFields[i].sCaption : ((m_arrEFVWVoucherFields[i].iFieldId & (int)VTFIELDID.SystemFields) > 0) ? m_arrEFVWVoucherFields[i].sCaption : GlobalPref.GetResourceValueResx(m_arrEFVWVoucherFields[i].sFieldName).ToString();
                                        objCheckBox.IsEnabled = !m_arrEFVWVoucherFields[i].bReadOnly;

                                        // A read-only Pick Amount checkbox is shown ticked.
                                        if (m_arrEFVWVoucherFields[i].iFieldId == (int)VTFIELDID.PickAmount && m_arrEFVWVoucherFields[i].bReadOnly)
                                            objCheckBox.IsChecked = true;

                                        // Every generated control keeps its VWVoucherFields in
                                        // Tag. GetDatafromControls is later run over grdExternalHP
                                        // to collect the values.
                                        objCheckBox.Tag = m_arrEFVWVoucherFields[i];
                                        objCheckBox.VerticalAlignment = VerticalAlignment.Center;
                                        Grid.SetRow(objCheckBox, m_iRowEHP);
                                        if (m_iColEHP == 0)
                                            Grid.SetColumn(objCheckBox, 2);
                                        else
                                            Grid.SetColumn(objCheckBox, 6);
                                        grdExternalHP.Children.Add(objCheckBox);
                                    }
                                    break;
                                case MasterDataType.DateDataType:
                                    {
                                        FDateTimePicker objFDateTime = new FDateTimePicker();
                                        objFDateTime.Name = m_arrEFVWVoucherFields[i].sFieldName;
                                        objFDateTime.IsEnabled = !m_arrEFVWVoucherFields[i].bReadOnly;
                                        objFDateTime.VerticalAlignment = VerticalAlignment.Center;
                                        objFDateTime.Tag = m_arrEFVWVoucherFields[i];
                                        Grid.SetRow(objFDateTime, m_iRowEHP);
                                        if (m_iColEHP == 0)
                                            Grid.SetColumn(objFDateTime, 2);
                                        else
                                            Grid.SetColumn(objFDateTime, 6);
                                        grdExternalHP.Children.Add(objFDateTime);
                                        objFDateTime.Margin = new Thickness(3);
                                    }
                                    break;
                                case MasterDataType.OptionType:
                                    {
                                        FOptionControl objFOptionControl = new FOptionControl();
                                        objFOptionControl.Margin = new Thickness(3);
                                        objFOptionControl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                        objFOptionControl.Name = m_arrEFVWVoucherFields[i].sFieldName;
                                        objFOptionControl.Tag = m_arrEFVWVoucherFields[i];
                                        objFOptionControl.IsMandatory = m_arrEFVWVoucherFields[i].bMandatory;
                                        // Master-backed options are mandatory whatever bMandatory
                                        // says. Account options also get their extra fields, plus
                                        // the field's own filter when it has one.
                                        if (m_arrEFVWVoucherFields[i].iMasterTypeId > (int)MasterType.Default)
                                        {
                                            objFOptionControl.OptionType = OptionControlType.MasterSelectionControl;
                                            objFOptionControl.MasterTypeId = m_arrEFVWVoucherFields[i].iMasterTypeId;
                                            objFOptionControl.IsMandatory = true;
                                            lblEx.Tag = new IdNamePair(m_arrEFVWVoucherFields[i].iMasterTypeId, objFOptionControl);
                                            if (m_arrEFVWVoucherFields[i].iMasterTypeId == (int)MasterType.Account)
                                            {
                                                // Account options also bring credit days, credit
                                                // limit, payment terms and account type as mandatory
                                                // fields.
                                                objFOptionControl.MandatoryFields = "iCreditDays,fCreditLimit,iPaymentTerms,iAccountTypeId";
                                                if (!string.IsNullOrEmpty(m_arrEFVWVoucherFields[i].sFilterCondition))
                                                    objFOptionControl.Filter = m_arrEFVWVoucherFields[i].sFilterCondition;
                                            }
                                        }
                                        else
                                        {
                                            objFOptionControl.OptionType = OptionControlType.OtherSelectionControl;
                                            switch ((VTFIELDID)(m_arrEFVWVoucherFields[i].iFieldId))
                                            {
                                                case VTFIELDID.Currency:
                                                    objFOptionControl.TableView = "vCore_CurrencyExchange";
                                                    objFOptionControl.PrimaryColumn = "iCurrencyId";
                                                    objFOptionControl.DisplayColumn = "sCurrencyName";
                                                    objFOptionControl.MandatoryFields = "fExchangeRate";
                                                    // This is the same latest-rate filter as the grid's
                                                    // currency columns, bounded by the invoice date.
                                                    objFOptionControl.Filter = string.Format(@"iBaseCurrencyId = {0} and iEffectiveDate = 
                                                      (select MAX(iEffectiveDate) from vCore_CurrencyExchange 
                                                      where iBaseCurrencyId = {0} and iEffectiveDate <= {1})", GlobalPref.DefaultCurrency.CurrencyId, m_iInvoiceDate);
                                                    // The currency is fixed to the invoice currency and
                                                    // cannot be changed.
                                                    objFOptionControl.IsEnabled = false;
                                                    objFOptionControl.SelectedID = m_iCurrencyId;
                                                    break;
                                                case VTFIELDID.LetterofCredit:
                                                    // Letter of credit and payment terms read their own
                                                    // tables; any other non-master option id gets no
                                                    // table.
                                                    objFOptionControl.TableView = "mCore_LetterOfCredit";
                                                    objFOptionControl.PrimaryColumn = "iLetterOfCreditId";
                                                    objFOptionControl.DisplayColumn = "sLCNumber";
                                                    break;

                                                case VTFIELDID.PaymentTerms:
                                                    objFOptionControl.TableView = "mCore_PaymentTerms";
                                                    objFOptionControl.PrimaryColumn = "iPaymentTermId";
                                                    objFOptionControl.DisplayColumn = "sPaymentCode";
                                                    objFOptionControl.MandatoryFields = "iDueDateType,iDueDateValue";
                                                    break;
                                            }
                                        }
                                        objFOptionControl.IsEnabled = !m_arrEFVWVoucherFields[i].bReadOnly;

                                        Grid.SetRow(objFOptionControl, m_iRowEHP);
                                        if (m_iColEHP == 0)
                                            Grid.SetColumn(objFOptionControl, 2);
                                        else
                                            Grid.SetColumn(objFOptionControl, 6);
                                        grdExternalHP.Children.Add(objFOptionControl);

                                    }
                                    break;
                                case MasterDataType.ComboDataType:
                                    {

                                        FComboBox objCombo = new FComboBox();
                                        objCombo.Tag = m_arrEFVWVoucherFields[i];
                                        objCombo.Margin = new Thickness(3);
                                        objCombo.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                        objCombo.Name = m_arrEFVWVoucherFields[i].sFieldName;
                                        objCombo.IsEnabled = !m_arrEFVWVoucherFields[i].bReadOnly;
                                        objCombo.IsMandatory = m_arrEFVWVoucherFields[i].bMandatory;
                                        // The same id,name pair format applies as for grid combo
                                        // columns. An odd count or a non-integer id throws, and
                                        // the catch below stops adding further fields.
                                        string[] defaultValue = m_arrEFVWVoucherFields[i].sDefaultValue.Split(',');
                                        IdNamePair[] idNamePairs = new IdNamePair[defaultValue.Length / 2];
                                        for (int j = 0, k = 0; j < defaultValue.Length; j += 2)
                                        {
                                            idNamePairs[k++] = new IdNamePair(Convert.ToInt32(defaultValue[j]), defaultValue[j + 1]);
                                        }
                                        objCombo.IsMandatory = m_arrEFVWVoucherFields[i].bMandatory;

                                        objCombo.ItemsSource = idNamePairs; 
                                        objCombo.SelectedValuePath = "ID";
                                        objCombo.DisplayMemberPath = "Name";
                                        Grid.SetRow(objCombo, m_iRowEHP);
                                        if (m_iColEHP == 0)
                                            Grid.SetColumn(objCombo, 2);
                                        else
                                            Grid.SetColumn(objCombo, 6);
                                        grdExternalHP.Children.Add(objCombo);
                                    }
                                    break;
                                case MasterDataType.OptionComboType:
                                    {
                                        // Option combos take the plain comma-separated values as
                                        // their items, with no ids.
                                        FComboBox objCombo = new FComboBox();
                                        objCombo.Tag = m_arrEFVWVoucherFields[i];
                                        objCombo.Margin = new Thickness(3);
                                        objCombo.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                        objCombo.Name = m_arrEFVWVoucherFields[i].sFieldName;
                                        objCombo.IsEnabled = !m_arrEFVWVoucherFields[i].bReadOnly;

                                        string[] defaultValue = m_arrEFVWVoucherFields[i].sDefaultValue.Split(',');

                                        objCombo.IsMandatory = m_arrEFVWVoucherFields[i].bMandatory;
                                        objCombo.ItemsSource = defaultValue;
                                        objCombo.IsMandatory = m_arrEFVWVoucherFields[i].bMandatory;

                                        Grid.SetRow(objCombo, m_iRowEHP);
                                        if (m_iColEHP == 0)
                                            Grid.SetColumn(objCombo, 2);
                                        else
                                            Grid.SetColumn(objCombo, 6);
                                        grdExternalHP.Children.Add(objCombo);

                                    }
                                    break;

                                case MasterDataType.TimeDataType:
                                    {
                                        FTimePickerControl objTimePickerControl = new FTimePickerControl();
                                        objTimePickerControl.Tag = m_arrEFVWVoucherFields[i];
                                        objTimePickerControl.Margin = new Thickness(2);
                                        objTimePickerControl.VerticalAlignment = VerticalAlignment.Center;
                                        objTimePickerControl.Name = m_arrEFVWVoucherFields[i].sFieldName;
                                        objTimePickerControl.IsEnabled = !m_arrEFVWVoucherFields[i].bReadOnly;

                                        Grid.SetRow(objTimePickerControl, m_iRowEHP);
                                        if (m_iColEHP == 0)
                                            Grid.SetColumn(objTimePickerControl, 2);
                                        else
                                            Grid.SetColumn(objTimePickerControl, 6);
                                        grdExternalHP.Children.Add(objTimePickerControl);

                                    }
                                    break;
                                default:
                                    {
                                        // The text box shows the field's default value, uses its
                                        // banner text as a watermark and its tooltip text as a
                                        // tooltip.
                                        FTextBox objCntl = new FTextBox();
                                        objCntl.Margin = new Thickness(3);
                                        objCntl.VerticalAlignment = VerticalAlignment.Center;
                                        objCntl.Text = m_arrEFVWVoucherFields[i].sDefaultValue;
                                        objCntl.WaterMarkText = m_arrEFVWVoucherFields[i].sBannerText;
                                        objCntl.IsMandatory = m_arrEFVWVoucherFields[i].bMandatory;
                                        objCntl.ToolTip = m_arrEFVWVoucherFields[i].sToolTip;
                                        objCntl.Name = m_arrEFVWVoucherFields[i].sFieldName;
                                        objCntl.IsMandatory = m_arrEFVWVoucherFields[i].bMandatory;

                                        if (sCaptionName == "sInvoiceNo")
                                        {
                                            objCntl.Text = m_sInvoiceNo;
                                            objCntl.IsEnabled = false;
                                            objCntl.Visibility = Visibility.Hidden;
                                        }
                                        else
                                        {
                                            objCntl.Text = m_arrEFVWVoucherFields[i].sDefaultValue;
                                            objCntl.IsEnabled = !m_arrEFVWVoucherFields[i].bReadOnly;
                                        }
                                        objCntl.Tag = m_arrEFVWVoucherFields[i];

                                        // This is a bit test against VTFIELDID.VoucherType; any
                                        // shared bit disables the box.
                                        if ((m_arrEFVWVoucherFields[i].iFieldId & (int)VTFIELDID.VoucherType) > 0)
                                            objCntl.IsEnabled = false;

                                        // Numeric fields accept integers, decimal fields accept
                                        // decimals, and all other fields accept free text.
                                        objCntl.TextBoxType = m_arrEFVWVoucherFields[i].iDataTypeId == (int)MasterDataType.NumericData ? FTextBox.FTextBoxType.Integer : (m_arrEFVWVoucherFields[i].iDataTypeId == (int)MasterDataType.Decimal ? FTextBox.FTextBoxType.Decimal : FTextBox.FTextBoxType.String);
                                        Grid.SetRow(objCntl, m_iRowEHP);
                                        if (m_iColEHP == 0)
                                            Grid.SetColumn(objCntl, 2);
                                        else
                                            Grid.SetColumn(objCntl, 6);
                                        grdExternalHP.Children.Add(objCntl);
                                    }
                                    break;

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops adding further fields; the fields already placed stay in the
                // grid.
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Double-clicking a column header (row index below 0) on a column that carries a voucher
        /// field with a master type opens that master's layout dialog. The exchange account column
        /// shows a message instead when untagged. Any exception is swallowed.
        /// </summary>
        private void dg_DoubleClick(object sender, FGrid.DoubleClickEventArgs e)
        {
            try
            {
                if (e.RowIndex < 0)
                {
                    if ((sender as FGrid).Columns[e.ColumnIndex].Tag != null)
                    {
                        // A tag that is not a VWVoucherFields makes the as-cast null and the
                        // property read throw, which the empty catch below swallows.
                        int masterTypeId = ((sender as FGrid).Columns[e.ColumnIndex].Tag as VWVoucherFields).iMasterTypeId;
                        if (masterTypeId > 0)
                        {
                            Masters.UI.DesignMasterLayout objNewMasterDock = new Masters.UI.DesignMasterLayout(masterTypeId,false);
                            // ShowDialog blocks until the layout dialog closes.
                            objNewMasterDock.ShowDialog();
                        }
                    }
                    else if ((sender as FGrid).Columns[e.ColumnIndex].Name == "iExchangeAccountId")
                    {
                        FMessageBox.Show( GlobalPref.GetResourceValueResx("msgUpdateFAisNotSelectedforthisvoucher"));
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Adds a grid column for each visible voucher field that the fixed columns do not already
        /// cover, numbering them from iCurrentColIndex, and returns the next free index. A null
        /// field array throws inside the try: the message is shown and the start index is returned,
        /// leaving only the fixed columns.
        /// </summary>
        int CreateGridBodyFields(VWVoucherFields[] arrFields, FGrid objFGrd, int iCurrentColIndex, bool bIsExchnage)
        {
            int iTotalColLenght = 0;
            try
            {
                bool bIsShow = false;
                VWVoucherFields[] arrEFVWVoucherFields = arrFields;
                iTotalColLenght = arrEFVWVoucherFields.Length;
                GridColumnDetails objColdetails = new GridColumnDetails();
                for (int i = 0; i < arrEFVWVoucherFields.Length; i++)
                {
                    // On the exchange grid, the product and amount fields both tag column 0, so
                    // the one later in the array wins.
                    if (arrEFVWVoucherFields[i].iFieldId == (int)VTFIELDID.Product
                        || arrEFVWVoucherFields[i].iFieldId == (int)VTFIELDID.Amount)
                    {
                        // The test uses the grid's Name, so only the exchange grid gets this tag.
                        if (objFGrd.Name == "grdExchange")
                        {
                            objFGrd.Columns[0].Tag = arrEFVWVoucherFields[i];
                        }
                    }

                    if (arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.Voucher &&
                    arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.Amount &&
                    arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.Account &&
                    arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.Date &&
                    arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.Reference &&
                    arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.CostCentre &&
                    arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.Batch &&
                    arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.VoucherType &&
                    arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.PickAmount &&
                    arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.Useraccount &&
                    arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.DueDate &&
                    !arrEFVWVoucherFields[i].bHidden)
                    {
                        // For exchange, Item tags the product column, Rate and Gross are dropped,
                        // and Quantity or an empty field name tags the quantity column. For
                        // installments, sChequeNo or an empty name tags column 4, and sDrawnOn
                        // tags column 5. Tagged fields get no column of their own.
                        if (bIsExchnage)
                        {
                            if (string.Compare(arrEFVWVoucherFields[i].sFieldName, "Item") == 0)
                            {
                                objFGrd.Columns[1].Tag = arrEFVWVoucherFields[i];
                                continue;
                            }
                            else if (string.Compare(arrEFVWVoucherFields[i].sFieldName, "Rate") == 0 ||
                                string.Compare(arrEFVWVoucherFields[i].sFieldName, "Gross") == 0)
                            {
                                continue;
                            }
                            else if (string.Compare(arrEFVWVoucherFields[i].sFieldName, "Quantity") == 0 || string.Compare(arrEFVWVoucherFields[i].sFieldName, "") == 0)
                            {
                                objFGrd.Columns[2].Tag = arrEFVWVoucherFields[i];
                                continue;
                            }
                        }
                        else
                        {
                            if (string.Compare(arrEFVWVoucherFields[i].sFieldName, "sChequeNo") == 0
                                || string.Compare(arrEFVWVoucherFields[i].sFieldName, "") == 0
                                || string.Compare(arrEFVWVoucherFields[i].sFieldName, "") == 0
                                || string.Compare(arrEFVWVoucherFields[i].sFieldName, "") == 0)
                            {
                                objFGrd.Columns[4].Tag = arrEFVWVoucherFields[i];
                                continue;
                            }
                            else if (string.Compare(arrEFVWVoucherFields[i].sFieldName, "sDrawnOn") == 0)
                            {
                                objFGrd.Columns[5].Tag = arrEFVWVoucherFields[i];
                                continue;
                            }
                        }
                                

                        // Extra columns continue the array numbering after the fixed ones, so
                        // their values follow the fixed values in each row array.
                        objColdetails = new GridColumnDetails();
                        objColdetails.Name = arrEFVWVoucherFields[i].sFieldName;
                        objColdetails.ArrayIndex = iCurrentColIndex++;
                        // The header is the caption when one is set; otherwise it is the resource
                        // text for the field name.
                        objColdetails.HeaderText = bIsShow ? arrEFVWVoucherFields[i].sCaption : ((arrEFVWVoucherFields[i].sCaption != "") ? arrEFVWVoucherFields[i].sCaption : GlobalPref.GetResourceValueResx(arrEFVWVoucherFields[i].sFieldName).ToString());
                        objColdetails.Mandatory = arrEFVWVoucherFields[i].bMandatory;
                        MasterDataType dataType = (MasterDataType)arrEFVWVoucherFields[i].iDataTypeId;
                        switch (dataType)
                        {
                            case MasterDataType.OptionType:
                                objColdetails.ColumnType = GridColumnType.Comboxbox;
                                objColdetails.DataType = ColumnDataType.NumericInt;
                                // Master-backed fields use the master picker with the field's own
                                // master type.
                                if (arrEFVWVoucherFields[i].iMasterTypeId > 0)
                                {
                                    objColdetails.MasterTypeId = arrEFVWVoucherFields[i].iMasterTypeId;
                                    objColdetails.OptType = OptionControlType.MasterSelectionControl;
                                    switch (arrEFVWVoucherFields[i].iMasterTypeId)
                                    {
                                        case 2:
                                            break;
                                        case 1:
                                            objColdetails.MandatoryFields = "iCreditDays,fCreditLimit,iAccountTypeId";
                                            break;
                                    }
                                }
                                else
                                {
                                    switch ((VTFIELDID)(arrEFVWVoucherFields[i].iFieldId))
                                    {
                                        // Currency columns use the filtered exchange list and are
                                        // mandatory and read-only.
                                        case VTFIELDID.Currency:
                                        case VTFIELDID.CurrencyAmount:
                                            objColdetails.OptType = OptionControlType.OtherSelectionControl;
                                            objColdetails.TableView = "vCore_CurrencyExchange";
                                            objColdetails.PrimaryColumn = "iCurrencyId";
                                            objColdetails.DisplayColumn = "sCurrencyName";
                                            objColdetails.MandatoryFields = "fExchangeRate";
                                            // Limits the choice to exchange rates for the default
                                            // currency, taking for each currency the latest rate
                                            // effective on or before the invoice date.
                                            objColdetails.Filter = string.Format(@"iBaseCurrencyId = {0} and iEffectiveDate = 
                                                            (select MAX(iEffectiveDate) from vCore_CurrencyExchange 
                                                            where iBaseCurrencyId = {0} and iEffectiveDate <= {1})", GlobalPref.DefaultCurrency.CurrencyId,m_iInvoiceDate);
                                            objColdetails.Mandatory = true;
                                            objColdetails.ReadOnly = true;
                                            break;
                                        case VTFIELDID.PaymentTerms:
                                            // Payment terms use the other-selection picker and are
                                            // marked mandatory.
                                            objColdetails.OptType = OptionControlType.OtherSelectionControl;
                                            objColdetails.IsMandatory = true;
                                            break;
                                    }
                                }
                                objColdetails.Width = 200;
                                break;
                            case MasterDataType.CheckBoxType:
                                objColdetails.ColumnType = GridColumnType.CheckBox;
                                break;
                            case MasterDataType.DateDataType:
                                objColdetails.ColumnType = GridColumnType.DateType;
                                objColdetails.DataType = ColumnDataType.NumericDate;
                                break;
                            case MasterDataType.NumericData:
                                objColdetails.ColumnType = GridColumnType.TextBox;
                                objColdetails.DataType = ColumnDataType.NumericInt;
                                break;
                            case MasterDataType.Decimal:
                                objColdetails.ColumnType = GridColumnType.TextBox;
                                objColdetails.DataType = ColumnDataType.NumericFloat;
                                break;
                            case MasterDataType.ComboDataType:
                                objColdetails.ColumnType = GridColumnType.Combobox;
                                objColdetails.DataType = ColumnDataType.String;
                                IdNamePair[] idNameDataSource;
                                // The document type field gets three fixed choices with ids 0 to
                                // 2.
                                if (arrEFVWVoucherFields[i].iFieldId == (int)VTFIELDID.DocType)
                                {
                                    idNameDataSource = new IdNamePair[3];
                                    idNameDataSource[0] = new IdNamePair(0, System.Convert.ToString(GlobalPref.GetResourceValueResx("Issues")));
                                    idNameDataSource[1] = new IdNamePair(1, System.Convert.ToString(GlobalPref.GetResourceValueResx("Receipts")));
                                    idNameDataSource[2] = new IdNamePair(2, System.Convert.ToString(GlobalPref.GetResourceValueResx("Transform")));
                                }
                                else
                                {
                                    // sDefaultValue must hold id,name pairs, so "1,Yes,2,No" gives
                                    // two items. Each id must parse as an integer, and an odd
                                    // number of entries makes defaultValue[j + 1] run past the end
                                    // of the array.
                                    string[] defaultValue = arrEFVWVoucherFields[i].sDefaultValue.Split(',');
                                    idNameDataSource = new IdNamePair[defaultValue.Length / 2];
                                    for (int j = 0, k = 0; j < defaultValue.Length; j += 2)
                                    {
                                        idNameDataSource[k++] = new IdNamePair(Convert.ToInt32(defaultValue[j]), defaultValue[j + 1]);
                                    }
                                }
                                objColdetails.ComboDataSource = idNameDataSource;
                                objColdetails.DisplayMember = "Name";
                                objColdetails.ValueMember = "ID";
                                break;
                            case MasterDataType.OptionComboType:
                                {
                                    objColdetails.ColumnType = GridColumnType.Combobox;
                                    objColdetails.DataType = ColumnDataType.String;
                                    string[] defaultValue = arrEFVWVoucherFields[i].sDefaultValue.Split(',');
                                    // The grid combo gets the raw comma-separated strings as its
                                    // source, without pairing ids and names.
                                    objColdetails.ComboDataSource = defaultValue;
                                }
                                break;
                            case MasterDataType.TimeDataType:
                                objColdetails.ColumnType = GridColumnType.TimType;
                                break;
                            default:
                                // Text fields that carry a system-field bit are read-only.
                                if ((arrEFVWVoucherFields[i].iFieldId & (int)VTFIELDID.SystemFields) > 0)
                                {
                                    objColdetails.ReadOnly = true;
                                }
                                // The invoice number column is hidden and read-only.
                                if (arrEFVWVoucherFields[i].sFieldName == "sInvoiceNo")
                                {
                                    objColdetails.ReadOnly = true;
                                    objColdetails.Hidden = true;
                                }
                                if (arrEFVWVoucherFields[i].iFieldId != (int)VTFIELDID.VoucherType)
                                {
                                    // Narration and exchange rate use a multi-line editor; other
                                    // text fields use a single-line box.
                                    if (arrEFVWVoucherFields[i].iFieldId == (int)VTFIELDID.Narration)
                                    {
                                        objColdetails.ColumnType = GridColumnType.MultilineEdit;
                                    }
                                    else if (arrEFVWVoucherFields[i].iFieldId == (int)VTFIELDID.ExchangeRate)
                                    {
                                        objColdetails.ColumnType = GridColumnType.MultilineEdit;
                                    }
                                    else
                                        objColdetails.ColumnType = GridColumnType.TextBox;
                                }
                                objColdetails.DataType = ColumnDataType.String;
                                break;
                        }
                        // The tag links the column to its voucher field; dg_DoubleClick and the
                        // save collectors read it.
                        objColdetails.Tag = arrEFVWVoucherFields[i];
                        iTotalColLenght++;
                        objFGrd.AddColumnToGrid(objColdetails);
                    }
                }
            }
            catch (Exception e)
            {
                // A missing field array or a bad default value is reported, and the columns added
                // up to that point stay.
                MessageBox.Show(e.Message);
            }
            return iCurrentColIndex;
        }

        /// <summary>
        /// FindName searches the window's name scope, which holds the elements declared with
        /// x:Name. Controls built in CreateExtraFields set Name in code without registering it, so
        /// they are not found here.
        /// </summary>
        public object GetControl(string ControlName)
        {
            return this.FindName(ControlName);
        }

        /// <summary>
        /// Loads the saved deal for m_iHeaderId and fills the dialog. A non-zero HirePurchaseId
        /// puts the dialog in edit mode, in which FillInstallmentDetails keeps ids and BRS flags
        /// from the grid.
        /// </summary>
        void GetHpDetailsByHeaderId()
        {
            try
            {
                // The server returns the saved deal for the invoice header.
                Output objOutput = GlobalPref.CallServeRequest(TransMethods.GetHpDealsDetailsList, m_iHeaderId);
                m_objHpDetails = (HPData)objOutput.ReturnData;
                m_iErrorNo = (Int32)objOutput.Status;
                m_strErrorMsg = objOutput.Message;
                m_iHirePurchaseId = m_objHpDetails.HirePurchaseId;
                if (m_objHpDetails != null)
                {
                    SetData(m_objHpDetails);
                }
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("WndHirePurchaseSale"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Fills every tab from a saved deal: amounts, payments, external finance, exchange rows,
        /// the installment header and the installment rows.
        /// </summary>
        void SetData(HPData objHpDetails)
        {
            try
            {
                // The amounts go into the boxes as text only. m_dAdvanceAmount and m_dHireAmount
                // keep their earlier values until the handlers parse the boxes again.
                txtHireAmount.Text = Convert.ToString(objHpDetails.HirePurchaseAmount);
                txtAdvance.Text = Convert.ToString(objHpDetails.AdavanceAmount);
               
                // The installment tab is hidden when the advance covers the whole hire, just as in
                // txtAdvance_LostFocus.
                if (Convert.ToDecimal(txtAdvance.Text) == Convert.ToDecimal(txtHireAmount.Text))
                {
                    tiInstallmentHead.Visibility =  Visibility.Hidden;
                }
                else if (Convert.ToDecimal(txtAdvance.Text) < Convert.ToDecimal(txtHireAmount.Text))
                {
                    tiInstallmentHead.Visibility =  Visibility.Visible;
                }

                if (objHpDetails.listHPDownPaymentStruct != null && objHpDetails.listHPDownPaymentStruct.Count > 0)
                {

                    // Each saved payment gets its own control, in saved order.
                    for (int i = 0; i < objHpDetails.listHPDownPaymentStruct.Count; i++)
                    {
                        int  iPaymentType = objHpDetails.listHPDownPaymentStruct[i].PaymentType;
                        // The first saved payment that has a type replaces the placeholder control
                        // from the layout; Children.Clear leaves its row definition in place. When
                        // the first payment has type 0, the placeholder stays.
                        if (i == 0 && iPaymentType > 0)
                        {
                            gdPayment.Children.Clear();
                            AddHPControl(objHpDetails.listHPDownPaymentStruct[i]);
                        }
                        else
                            AddHPControl(objHpDetails.listHPDownPaymentStruct[i]);

                        // A blank control is appended after the last payment so new payments can
                        // be entered.
                        if (i == (objHpDetails.listHPDownPaymentStruct.Count - 1))
                        {
                            HPDownPayment objHPDownPayment = new HPDownPayment();
                            objHPDownPayment.PaymentType = 0;
                            AddHPControl(objHPDownPayment);
                        }
                    }
                }

                // Setting IsChecked from code raises Checked, not Click, so
                // chkExternalFinance_Click does not run here.
                chkExternalFinance.IsChecked = objHpDetails.ExternalFinance == true ? true : false;
                if (objHpDetails.ExternalFinance && objHpDetails.HPExternalFinance != null)
                {
                    // From here on, these Tags hold the saved transaction id and voucher number in
                    // place of the VWVoucherFields set by CreateExtraFields.
                    ocExternalFinanceBank.Tag = objHpDetails.HPExternalFinance.TransactionId;
                    txtApprovalNo.Tag = objHpDetails.HPExternalFinance.VoucherNo;
                    ocExternalFinanceBank.SelectedID = objHpDetails.HPExternalFinance.Book;
                    txtApprovalNo.Text = objHpDetails.HPExternalFinance.ApprovalNumber;
                    txtContactPersonNo.Text = objHpDetails.HPExternalFinance.ContactNumber;
                    txtContactPersonName.Text = objHpDetails.HPExternalFinance.ContactPersonName;
                    txtEFAmount.Text = Convert.ToString(objHpDetails.HPExternalFinance.ExternalFinanceAmount);

                    // The external finance expander is opened so the loaded values are visible.
                    expHPExternal.IsExpanded = true;
                    if (objHpDetails.HPExternalFinance.ObjNameTag != null)
                    {
                        
                        // Saved extra field values are pushed back into the generated controls of
                        // grdExternalHP.
                        GetSetDataFromAllControls.SetDataToControls(grdExternalHP, objHpDetails.HPExternalFinance.ObjNameTag.ToList());
                    }
                }
                if (objHpDetails.listHPExchangeStruct != null && objHpDetails.listHPExchangeStruct.Count > 0)
                {
                    // GridRows is set first so that every row written by SetHPExchangeDetails
                    // exists; the installment rows below follow the same order.
                    grdExchange.GridRows = objHpDetails.listHPExchangeStruct.Count;
                    SetHPExchangeDetails(objHpDetails.listHPExchangeStruct.ToArray());

                }
                if (objHpDetails.objHPInstallmentStruct != null)
                {
                    // Setting the index raises CmbInterestType_SelectionChanged, which for indexes
                    // 1 and 2 runs CalculateInterestRate with the boxes filled so far. The basic
                    // and the other values are written only on the lines after.
                    CmbInterestType.SelectedIndex = (int)objHpDetails.objHPInstallmentStruct.InterestType;
                    txtInstallmenBasic.Text = objHpDetails.objHPInstallmentStruct.InstallmentBasic.ToString();
                    txtInterestAmount.Text = objHpDetails.objHPInstallmentStruct.InterestAmount.ToString();
                    // The total shown is the stored basic plus the stored interest, not a
                    // recomputed value.
                    txtTotalAmt.Text = (objHpDetails.objHPInstallmentStruct.InstallmentBasic + objHpDetails.objHPInstallmentStruct.InterestAmount).ToString();
                    txtInterestRate.Text = objHpDetails.objHPInstallmentStruct.InterestRate.ToString();
                    txtNoInstallment.Text = objHpDetails.objHPInstallmentStruct.NoofInstallments.ToString();

                    // The number of reconciled rows sets the lower bound for the installment
                    // count.
                    m_iBrsCompletdCount = GetBRSCompletedCount(objHpDetails.objHPInstallmentStruct.HPInstallmentDetailsStruct);
                    // The reconciled count is also stored in the count box's Tag.
                    txtNoInstallment.Tag = m_iBrsCompletdCount;
                    txtInstallmentAmt.Text = objHpDetails.objHPInstallmentStruct.InstallmentAmount.ToString();

                    fdpStartingDt.Date = objHpDetails.objHPInstallmentStruct.StartingDate;
                    // Detached so that loading the mode does not recalculate from partly loaded
                    // fields. SetRecursionData applies the visibility and the value instead.
                    CmbDatetype.SelectionChanged -= new SelectionChangedEventHandler(CmbDatetype_SelectionChanged);
                    CmbDatetype.SelectedIndex = (int)objHpDetails.objHPInstallmentStruct.RecurringFrequencyType;
                    CmbDatetype.SelectionChanged += new SelectionChangedEventHandler(CmbDatetype_SelectionChanged);
                    int iRecurenceType = objHpDetails.objHPInstallmentStruct.RecurringFrequencyType;
                    SetRecursionData(iRecurenceType, objHpDetails.objHPInstallmentStruct.RecurringFrequencyValue);

                    // A null saved cheque number makes ToString throw, and the catch ends the rest
                    // of the load.
                    txtChequqNo.Text = objHpDetails.objHPInstallmentStruct.InstallmentChequeNumber.ToString();
                    chkEcs.IsChecked = objHpDetails.objHPInstallmentStruct.InstallmentEcs;
                    
                    optDrawnOn.Text = objHpDetails.objHPInstallmentStruct.InstallmentDrawnOn;
                    optDepositedIn.SelectedID = objHpDetails.objHPInstallmentStruct.InstallmentDepositeIn;

                    chkDoNotAutoFill.IsChecked = objHpDetails.objHPInstallmentStruct.InstallmentAutoFill;
                }

                if (objHpDetails.objHPInstallmentStruct != null)
                {
                    if (objHpDetails.objHPInstallmentStruct.HPInstallmentDetailsStruct != null)
                    {
                        if (objHpDetails.objHPInstallmentStruct.HPInstallmentDetailsStruct.Length > 0)
                        {
                            grdInstallment.GridRows = objHpDetails.objHPInstallmentStruct.HPInstallmentDetailsStruct.Length;
                            SetHPInstallmentDetails(objHpDetails.objHPInstallmentStruct.HPInstallmentDetailsStruct);
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("WndHirePurchaseSale"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Restores the frequency input for the mode: the count for Days, Weeks and Months, the day
        /// of month for Date, and the weekday index for Day.
        /// </summary>
        void SetRecursionData(int iRecurenceType, byte iRecurringFrequencyValue)
        {
            try
            {
                // The reset must come first; otherwise it would overwrite the value written below.
                RecursionSelectionChange(iRecurenceType);
                switch ((HPDataType)iRecurenceType)
                {
                    case HPDataType.Days:
                    case HPDataType.Weeks:
                    case HPDataType.Months:
                        txtNoDays.Text = iRecurringFrequencyValue.ToString();
                        break;
                    case HPDataType.Date:
                        fspinMonthDays.Value = iRecurringFrequencyValue;
                        break;
                    case HPDataType.Day:
                        // The saved byte is the weekday index, with 0 for Sunday.
                        cmbWeekDays.SelectedIndex = Convert.ToInt32(iRecurringFrequencyValue);
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns the byte stored as RecurringFrequencyValue for the mode; other modes store 0. A
        /// value above 255 is reported, and 0 is returned.
        /// </summary>
        byte GetRecursionData(int iRecurenceType)
        {
            byte iRecurringFrequencyValue = 0;
            try
            {
                RecursionSelectionChange(iRecurenceType);
                switch ((HPDataType)iRecurenceType)
                {
                    case HPDataType.Days:
                    case HPDataType.Weeks:
                    case HPDataType.Months:
                        iRecurringFrequencyValue = Convert.ToByte(txtNoDays.Text);
                        break;
                    case HPDataType.Date:
                        iRecurringFrequencyValue = Convert.ToByte(fspinMonthDays.Value);
                        break;
                    case HPDataType.Day:
                        iRecurringFrequencyValue = Convert.ToByte(cmbWeekDays.SelectedIndex);
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return iRecurringFrequencyValue;
        }

        /// <summary>
        /// Counts the installments flagged BRS, returning 0 for a null or empty array.
        /// </summary>
        int GetBRSCompletedCount(HPInstallmentDetails[] arrHPInstallmentDetails)
        {
            int iBrsCount = 0;
            try
            {
                if (arrHPInstallmentDetails != null && arrHPInstallmentDetails.Length > 0)
                {
                    for (int i = 0; i < arrHPInstallmentDetails.Length; i++)
                    {
                        if (arrHPInstallmentDetails[i].BRS)
                        {
                            iBrsCount += 1;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return iBrsCount;
        }

        /// <summary>
        /// Adds a payment control bound to saved data, with the same handlers as a row added by the
        /// user. AdvanceAmount and BalanceAmount are not set here; they are set the next time
        /// CalculatePickAmount runs.
        /// </summary>
        void AddHPControl(HPDownPayment objHPDownPayment)
        {
            try
            {
                ucHirePurchaseCtrl objucHirePurchaseCtrl = new ucHirePurchaseCtrl(m_iDate, m_sInvoiceNo, m_iInvoiceDate, m_iCurrencyId);
                objucHirePurchaseCtrl.OnAddPaymentMethodClick += new OnAddPaymentMethod(ucCtrl_OnAddPaymentMethodClick);
                objucHirePurchaseCtrl.OnDeletePaymentMethodClick += new OnDeletePaymentMethod(ucCtrl_OnDeletePaymentMethodClick);
                objucHirePurchaseCtrl.OnPickAmountClick += new OnPickAmount(objucHirePurchaseCtrl_OnPickAmountClick);
                objucHirePurchaseCtrl.OnTextPickAmountChanged += new OnTextPickAmount(ucCtrl_OnTextPickAmountChanged);
                // Hands the saved payment to the control before the control joins the grid.
                objucHirePurchaseCtrl.HPDownPaymentData = objHPDownPayment;
                RowDefinition dyncRow = new RowDefinition();
                dyncRow.Height = new GridLength(1, GridUnitType.Auto);
                gdPayment.RowDefinitions.Add(dyncRow);
                gdPayment.Children.Add(objucHirePurchaseCtrl);
                System.Windows.Controls.Grid.SetRow(objucHirePurchaseCtrl, gdPayment.RowDefinitions.Count - 1);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Writes saved rows into the grid by column name, and MaturityDate is looked up as
        /// iDueDate among the saved extra fields. Other extra columns take the tag stored under
        /// their own name. Then, through GetSetDataFromAllControls.GetTagNames, they take the tag
        /// stored under the mapped control name, which is applied only when it is an Int32.
        /// </summary>
        void SetHPInstallmentDetails(HPInstallmentDetails[] arrHPInstallmentDetails)
        {
            try
            {
                // Rows are addressed by index, so GridRows must already cover the array; SetData
                // sets it before calling this.
                for (int j = 0; j < arrHPInstallmentDetails.Length; j++)
                {
                    for (int i = 0; i < grdInstallment.Columns.Count; i++)
                    {
                        string strColumnsName = grdInstallment.Columns[i].Name;
                        if (strColumnsName == "MaturityDate")
                        {
                            strColumnsName = "iDueDate";
                        }
                        if (string.Compare(strColumnsName, "iInstallmentDate") == 0)
                        {
                            // Every saved value is written with the flag true, and
                            // InvalidateVisual asks WPF to redraw the grid after each write.
                            grdInstallment.SetCellText(j, i, (object)arrHPInstallmentDetails[j].InstallmentDate, true);
                            grdInstallment.InvalidateVisual();
                        }
                        else if (string.Compare(strColumnsName, "dTotalEmi") == 0)
                        {
                            grdInstallment.SetCellText(j, i, (object)arrHPInstallmentDetails[j].TotalEmi, true);
                            grdInstallment.InvalidateVisual();
                        }
                        else if (string.Compare(strColumnsName, "dPrincipleAmount") == 0)
                        {
                            grdInstallment.SetCellText(j, i, (object)arrHPInstallmentDetails[j].PrincipleAmount, true);
                            grdInstallment.InvalidateVisual();
                        }
                        else if (string.Compare(strColumnsName, "dInterestAmount") == 0)
                        {
                            grdInstallment.SetCellText(j, i, (object)arrHPInstallmentDetails[j].InterestAmount, true);
                            grdInstallment.InvalidateVisual();
                        }
                        else if (string.Compare(strColumnsName, "sChequeNo") == 0)
                        {
                            grdInstallment.SetCellText(j, i, (object)arrHPInstallmentDetails[j].InstallmentChequeNumber, true);
                            grdInstallment.InvalidateVisual();
                        }
                        else if (string.Compare(strColumnsName, "sDrawnOn") == 0)
                        {
                            grdInstallment.SetCellText(j, i, (object)arrHPInstallmentDetails[j].DrawnOn, true);
                            grdInstallment.InvalidateVisual();
                        }
                        else if (string.Compare(strColumnsName, "iDepositeIn") == 0)
                        {
                            grdInstallment.SetCellText(j, i, (object)arrHPInstallmentDetails[j].Book, true);
                            grdInstallment.InvalidateVisual();
                        }
                        else if (string.Compare(strColumnsName, "iTransactionId") == 0)
                        {
                            grdInstallment.SetCellText(j, i, (object)arrHPInstallmentDetails[j].TransactionId, true);
                            grdInstallment.InvalidateVisual();
                        }
                        else if (string.Compare(strColumnsName, "iRef") == 0)
                        {
                            grdInstallment.SetCellText(j, i, (object)arrHPInstallmentDetails[j].iRef, true);
                            grdInstallment.InvalidateVisual();
                        }
                        else if (string.Compare(strColumnsName, "sVoucherNo") == 0)
                        {
                            grdInstallment.SetCellText(j, i, (object)arrHPInstallmentDetails[j].VoucherNo, true);
                            grdInstallment.InvalidateVisual();
                        }
                        else
                        {
                            int iCount = 0;
                            // A row with a null tag array makes this loop throw, and the catch
                            // ends the load of all remaining rows.
                            for (iCount = 0; iCount < arrHPInstallmentDetails[j].ObjNameTag.Length; iCount++)
                            {
                                if (string.Compare(arrHPInstallmentDetails[j].ObjNameTag[iCount].Name, strColumnsName) == 0)
                                {
                                    object objValue = arrHPInstallmentDetails[j].ObjNameTag[iCount].Tag;
                                    grdInstallment.SetCellText(j, i, objValue, true);
                                    grdInstallment.InvalidateVisual();
                                    break;
                                }
                            }
                            List<IdNamePair> objpair = new List<IdNamePair>();
                            // GetTagNames supplies pairs whose Name is a column name and whose Tag
                            // is the control name its value was saved under.
                            objpair = GetSetDataFromAllControls.GetTagNames();
                            for (int l = 0; l < arrHPInstallmentDetails[j].ObjNameTag.Length; l++)
                            {
                                string strControlName = string.Empty;
                                if (objpair.Where(p => p.Name == strColumnsName).Count() > 0)
                                {
                                    strControlName = objpair.Where(p => p.Name == strColumnsName).ToArray()[0].Tag.ToString();
                                    if (string.Compare(arrHPInstallmentDetails[j].ObjNameTag[l].Name, strControlName) == 0)
                                    {
                                        object objValue = arrHPInstallmentDetails[j].ObjNameTag[l].Tag;
                                        // Only a boxed Int32 is applied; values of other types are
                                        // left out, though the redraw is still requested.
                                        if (objValue != null && objValue is System.Int32)
                                            grdInstallment.SetCellText(j, i, objValue, true);
                                        grdInstallment.InvalidateVisual();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
            }
        }
        /// <summary>
        /// Writes saved exchange rows into the grid: fixed columns from the record's properties,
        /// and extra columns from tags whose name matches the column name.
        /// </summary>
        void SetHPExchangeDetails(HPExchange[] arrHPExchange)
        {
            try
            {

                for (int j = 0; j < arrHPExchange.Length; j++)
                {
                    for (int i = 0; i < grdExchange.Columns.Count; i++)
                    {
                        string strColumnsName = grdExchange.Columns[i].Name;
                        if (string.Compare(strColumnsName, "iExchangeAccountId") == 0)
                        {
                            // Fixed columns come straight from the record's properties.
                            grdExchange.SetCellText(j, i, arrHPExchange[j].ExchangeAccountId, true);
                        }
                        else if (string.Compare(strColumnsName, "iProduct") == 0)
                        {
                            grdExchange.SetCellText(j, i, arrHPExchange[j].ProductId, true);
                        }
                        else if (string.Compare(strColumnsName, "dQuantity") == 0)
                        {
                            grdExchange.SetCellText(j, i, arrHPExchange[j].Quantity, true);
                        }
                        else if (string.Compare(strColumnsName, "dExchangeAmount") == 0)
                        {
                            grdExchange.SetCellText(j, i, arrHPExchange[j].ExchangeAmount, true);
                        }
                        else if (arrHPExchange[j].ObjNameTag != null && arrHPExchange[j].ObjNameTag.Length > 0)
                        {
                            int iCount = 0;
                            for (iCount = 0; iCount < arrHPExchange[j].ObjNameTag.Length; iCount++)
                            {
                                if (string.Compare(arrHPExchange[j].ObjNameTag[iCount].Name, strColumnsName) == 0)
                                {
                                    object objValue = arrHPExchange[j].ObjNameTag[iCount].Tag;
                                    // Without a break, a later tag with the same name overwrites
                                    // an earlier one.
                                    grdExchange.SetCellText(j, i, objValue, true);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception objException)
            {
                MessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Computes due dates, one per installment, in DateTime from the starting date. Every mode
        /// except End of Month starts one period after the starting date.
        /// </summary>
        List<DateTime> FillDateOnReOccurenceType()
        {
            List<DateTime> objList = new List<DateTime>();
            try
            {
                #region Date Initialzations
                int iIteams = 1;

                // A blank or non-positive count gives one date.
                if (!string.IsNullOrEmpty(txtNoInstallment.Text))
                    if (Convert.ToInt32(txtNoInstallment.Text) > 0)
                        iIteams = Convert.ToInt32(txtNoInstallment.Text);
                 
                int iRecurenceType = CmbDatetype.SelectedIndex;
                int iRecurenceValue = 0;
                // Days, Weeks and Months read the count box, Date reads the month-day spinner, and
                // Day reads the weekday combo. End of Month needs no value.
                if (CmbDatetype.SelectedIndex == 1 || CmbDatetype.SelectedIndex == 2 || CmbDatetype.SelectedIndex == 3)
                {
                    if (!string.IsNullOrEmpty(txtNoDays.Text))
                        iRecurenceValue = Convert.ToInt32(txtNoDays.Text);
                }
                else if ((CmbDatetype.SelectedIndex == 4))
                    iRecurenceValue = Convert.ToInt32(fspinMonthDays.Value);
                else if (CmbDatetype.SelectedIndex == 5)
                    iRecurenceValue = Convert.ToInt32(cmbWeekDays.SelectedIndex);

                Int32 iFlag = 0;
                iFlag = fdpStartingDt.Date;
                // The numeric starting date is converted in the current calendar type, and the
                // arithmetic below then runs on DateTime.
                DateTime currFrom = new Date(GlobalPref.CalType).IntToDate(iFlag);
                #endregion

                #region Occur on Item-Wise
                if (iRecurenceType > 0)
                {
                    if (CmbDatetype.SelectedIndex == 1)
                    {
                        // With a count of 10 from 1 March, the dates are 11 March, 21 March and 31
                        // March.
                        DateTime month = new Date(GlobalPref.CalType).IntToDate(iFlag);
                        // For Days, each date is the previous one plus the count of days.
                        for (int i = 0; i < iIteams; i++)
                        {
                            month = month.AddDays(iRecurenceValue);
                            objList.Add(month);
                        }
                    }
                    else if (CmbDatetype.SelectedIndex == 2)
                    {
                        DateTime weeks = new Date(GlobalPref.CalType).IntToDate(iFlag);
                        // For Weeks, each step is count × 7 days, so 2 weeks from 1 March gives 15
                        // March, then 29 March.
                        int iDays = iRecurenceValue * 7;
                        for (int i = 0; i < iIteams; i++)
                        {
                            weeks = weeks.AddDays(iDays);
                            objList.Add(weeks);
                        }
                    }
                    else if (CmbDatetype.SelectedIndex == 3)
                    {
                        DateTime months = new Date(GlobalPref.CalType).IntToDate(iFlag);
                        for (int i = 0; i < iIteams; i++)
                        {
                            // Months chain from the previous date, so a clamp carries forward. 31
                            // January plus 1 month gives 28 February (29 in a leap year), then 28
                            // March and 28 April.
                            months = months.AddMonths(iRecurenceValue);
                            objList.Add(months);
                        }
                    }
                    else if (CmbDatetype.SelectedIndex == 4)
                    {
                        DateTime date = new Date(GlobalPref.CalType).IntToDate(iFlag);
                        for (int i = 0; i < iIteams; i++)
                        {
                            // Date gives day N of each following month, clamped to the month
                            // length. N 31 from 10 January gives 28 February, 31 March, 30 April.
                            // N must be at least 1, because the DateTime constructor rejects day
                            // 0.
                            DateTime nextMonth = new DateTime(date.Year, date.Month, 1).AddMonths(1);
                            date = new DateTime(nextMonth.Year, nextMonth.Month, Math.Min(iRecurenceValue, DateTime.DaysInMonth(nextMonth.Year, nextMonth.Month)));
                            objList.Add(date);
                        }
                    }
                    else if (CmbDatetype.SelectedIndex == 5)
                    {
                        DateTime wDay = new Date(GlobalPref.CalType).IntToDate(iFlag);
                        for (int i = 0; i < iIteams; i++)
                        {
                            // Day gives the next date strictly after the current one that falls on
                            // weekday N; the combo order Sunday to Saturday matches DayOfWeek 0 to
                            // 6. From a Wednesday with Friday selected the step is +2; after that,
                            // 5 − 5 = 0 becomes +7.
                            int iDay = iRecurenceValue - (int)wDay.DayOfWeek;
                            if (iDay <= 0)
                            {
                                iDay += 7;
                            }
                            wDay = wDay.AddDays(iDay);
                            objList.Add(wDay);
                        }
                    }
                    else if (CmbDatetype.SelectedIndex == 6)
                    {
                        DateTime monthStart = new Date(GlobalPref.CalType).IntToDate(iFlag);
                        for (int i = 0; i < iIteams; i++)
                        {

                            // End of Month gives the last day of the start month plus i months, so
                            // the first date falls in the starting month itself. From 10 January:
                            // 31 January, 28 February, 31 March.
                            DateTime dtMonthStart = new DateTime(monthStart.Year, monthStart.Month, 1).AddMonths(i);
                            // Stepping to the first of the next month and then back one day gives
                            // the last day of the month.
                            dtMonthStart = dtMonthStart.AddMonths(1);
                            DateTime dtMonthEnd = dtMonthStart.AddDays(-1);
                            objList.Add(dtMonthEnd);
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // An error keeps the dates built so far, so the list may be shorter than the
                // count. FillInstallmentDetails then indexes past its end and reports that
                // failure.
                MessageBox.Show(ex.Message);
            }
            return objList;
        }

        /// <summary>
        /// Converts each due date with Date.DateToInt. An empty list, from mode --Select-- or a
        /// failure above, gives an empty result.
        /// </summary>
        List<int> AddDatesToIntList()
        {
            List<DateTime> objList = FillDateOnReOccurenceType();
            List<int> lstDate = new List<int>();
            if (objList != null)
            {
                if (objList.Count > 0)
                {
                    for (int i = 0; i < objList.Count; i++)
                    {
                        // Date.DateToInt turns each DateTime back into the numeric date the grid
                        // stores.
                        int iDate = Date.DateToInt(objList[i]);
                        lstDate.Add(iDate);
                    }
                } 
            }
            return lstDate;
        }

        /// <summary>
        /// Reloads by m_iHeaderId; the selected id itself is not read.
        /// </summary>
        private void txtHirePurchaseId_SelectedIDChanged(object sender, OptionArgs o)
        {
            GetHpDetailsByHeaderId();
        }

        /// <summary>
        /// Swaps heights between the header panel and the grid, remembering the header's measured
        /// height so it can be restored.
        /// </summary>
        private void btnToggleView_Checked(object sender, RoutedEventArgs e)
        {
            // ActualHeight is the rendered height, captured before the fixed 250 replaces it.
            m_dheight = scvHeader.ActualHeight;
            scvHeader.Height = 250;
            grdInstallment.Height = m_dheight;
            btnToggleView.Content = "2";
        }

        private void btnToggleView_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking restores the height captured on check; if no check happened first,
            // m_dheight is 0.
            grdInstallment.Height = 250;
            scvHeader.Height = m_dheight;
            btnToggleView.Content = "1";
        }

        /// <summary>
        /// Requires a selection but queues the row given by e.RowIndex.
        /// </summary>
        private void grdExchange_RowDeleting(object sender, FGrid.RowDeletingEventArgs e)
        {
            try
            {
                if (grdExchange.SelectedRowIndex != null)
                {
                    int iRowIndex = e.RowIndex;
                    // A declined confirmation only skips the marker; nothing here changes the
                    // event args.
                    DeleteExchangeRow(iRowIndex);
                }
                else
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectvalidQuestion"), GlobalPref.GetResourceValueResx("WndHirePurchaseSale"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void grdInstallment_RowDeleting(object sender, FGrid.RowDeletingEventArgs e)
        {
        }
        #endregion

        private void btnDeleteInstalment_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Toggling ECS renumbers the cheque column: one number for all rows with ECS, consecutive
        /// numbers without it.
        /// </summary>
        private void chkEcs_Checked(object sender, RoutedEventArgs e)
        {
            FillInstallmentChequeNoInGrid(true);
        }

        /// <summary>
        /// Writes cheque numbers into the first n rows, where n comes from txtNoInstallment.
        /// Starting at 1001 over three rows gives 1001, 1002, 1003; with ECS checked every row gets
        /// 1001.
        /// </summary>
        void FillInstallmentChequeNoInGrid(bool bIsGo)
        {
            try
            {
                int iChekNo = 0;
                // A blank count box does nothing.
                if (txtNoInstallment.Text.Trim().Length > 0)
                {
                    // Only calls with bIsGo true prompt for a missing number; auto fill returns
                    // quietly.
                    if ((txtChequqNo.Text.Trim().Length == 0) & (bIsGo == true))
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterChequeNumber"));
                        return;
                    }
                    if (txtChequqNo.Text.Trim().Length == 0)
                    {
                        return;
                    }

                    // Text that is not numeric or lies outside the int range throws here. The
                    // catch shows the message and leaves the grid as it was bound.
                    iChekNo = Convert.ToInt32(txtChequqNo.Text);
                    // The number of rows written comes from the count box, and each cell is
                    // written as text.
                    int row = Convert.ToInt32(txtNoInstallment.Text);
                    for (int i = 0; i < row; i++)
                    {
                        if (txtChequqNo.Text.Trim().Length > 0)
                        {
                            grdInstallment.SetCellText(i, "sChequeNo", iChekNo.ToString());
                            // Without ECS the next row gets the next number; with ECS the same
                            // number repeats.
                            if (chkEcs.IsChecked == false)
                                iChekNo++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void chkEcs_Unchecked(object sender, RoutedEventArgs e)
        {
            FillInstallmentChequeNoInGrid(true);
        }

        /// <summary>
        /// Leaving the cheque, drawn-on or deposited-in box rebuilds the whole grid with the cheque
        /// prompt. For a new deal this replaces edits made in the grid.
        /// </summary>
        private void txtChequqNo_LostFocus(object sender, RoutedEventArgs e)
        {
            FillInstallmentDetails(true);
        }

        private void optDrawnOn_LostFocus(object sender, RoutedEventArgs e)
        {
            FillInstallmentDetails(true);
        }

        private void optDepositedIn_LostFocus(object sender, RoutedEventArgs e)
        {
            FillInstallmentDetails(true);
        }
    }
}
