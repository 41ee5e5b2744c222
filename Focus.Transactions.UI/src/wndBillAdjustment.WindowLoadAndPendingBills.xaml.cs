/*
 * Loads and refreshes the bill-adjustment popup: it totals the amount to adjust from the tag
 * breakup rows, picks the receivable or payable tag master types from preferences, fetches pending
 * bills from the server, and then builds the against-reference or installment grids.
 * RefreshScreenData runs these steps in a fixed order over shared fields: m_arrBreakupByTag,
 * m_objBillFilter, m_dAmount and m_arrAdjustedReferences. CalculateAdjustmentAmount must run
 * first, because AssignARAPTag reads the sign of m_dAmount and GetPendingOrders sends the breakup
 * filter it builds. Most methods catch any exception and show its message rather than rethrowing
 * it.
 */
using System.Windows;
using System.Linq;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using FControls;
using Transitionals;
using System.Windows.Controls;
using System;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndBillAdjustment.xaml
    /// </summary>
    public partial class wndBillAdjustment : FPopupWindow
    {
        /// <summary>
        /// Sets m_bBaseCurrencyOnly. It is true when there are no pending bills, or when every bill
        /// shares the first bill's currency and that currency is the default currency or an id of 0
        /// or less. RefreshScreenData calls it after GetPendingOrders, so it sees the freshly
        /// fetched bills.
        /// </summary>
        private void CheckForOnlyBaseCurrency()
        {
            try
            {
                if (m_arrPendingBills == null || m_arrPendingBills.Length == 0)
                {
                    m_bBaseCurrencyOnly = true;
                    return;
                }

                // With a default currency of 1: bills [1,1] give true; bills [2,2] give false
                // right here; bills [0,3] skip this check because the id is 0, and the loop then
                // gives false.
                int iCurrencyId = m_arrPendingBills[0].iCurrencyId;
                m_bBaseCurrencyOnly = true;
                if (GlobalPref.DefaultCurrency.CurrencyId != iCurrencyId && iCurrencyId > 0)
                {
                    m_bBaseCurrencyOnly = false;
                    return;
                }

                // The loop starts at index 0, which compares the first bill with itself. Any
                // currency that differs from the first bill's ends the scan with false.
                for (int i = 0; i < m_arrPendingBills.Length; i++)
                {
                    if (iCurrencyId != m_arrPendingBills[i].iCurrencyId)
                    {
                        m_bBaseCurrencyOnly = false;
                        return;
                    }
                }

                m_bBaseCurrencyOnly = true;
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }

        /// <summary>
        /// Totals the breakup rows into m_dAmount in base currency and into a transaction-currency
        /// total. It chooses each row's tag from the account type and writes it to both the row and
        /// a new BreakUpFilter. The filters are stored on m_objBillFilter for GetPendingOrders and
        /// RemoveChangedAgainstRefOnTagChange.
        /// </summary>
        private void CalculateAdjustmentAmount()
        {
            try
            {
                // The filter array has one entry per breakup row, in the same order, so index i of
                // each array describes the same row.
                BreakUpFilter[] arrBreakupFilter = new BreakUpFilter[m_arrBreakupByTag.Length];
                decimal dOnTransCurrency = 0;
                m_dAmount = 0;
                for (int i = 0; i < m_arrBreakupByTag.Length; i++)
                {
                    arrBreakupFilter[i] = new BreakUpFilter();
                    // The base amount of a row is its invoice-currency amount times its conversion
                    // rate. For example, 50 at a rate of 80 adds 4000 to m_dAmount.
                    m_dAmount += m_arrBreakupByTag[i].mBAIDInvoiceCurrency * m_arrBreakupByTag[i].mBAIDConversionRate;
                    if (m_objBillFilter.iBaseCurrencyId == m_objBillFilter.iCurrencyId)
                    {
                        m_arrBreakupByTag[i].mBATDBaseCurrency = m_arrBreakupByTag[i].mBAIDInvoiceCurrency * m_arrBreakupByTag[i].mBAIDConversionRate;
                    }
                    else
                    {
                        m_arrBreakupByTag[i].mBATDBaseCurrency = m_arrBreakupByTag[i].mBAIDInvoiceCurrency * m_arrBreakupByTag[i].mBAIDConversionRate;
                    }
                    // Dividing the base amount by the same rate gives the invoice amount back, so
                    // 4000 / 80 adds 50. A rate of 0 throws DivideByZeroException, which the catch
                    // reports, and then the text boxes below are not filled.
                    dOnTransCurrency += m_arrBreakupByTag[i].mBATDBaseCurrency / m_arrBreakupByTag[i].mBAIDConversionRate;
                    //Added to implement Customer, Supplier, Employee and SalesPerson as a Tag.
                    if (m_iAccountTypes == AccountTypes.Customer)
                    {
                        arrBreakupFilter[i].iTag = m_arrBreakupByTag[i].iARTag;
                        m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iARTag;
                    }
                    else if (m_iAccountTypes == AccountTypes.Supplier)
                    {
                        arrBreakupFilter[i].iTag = m_arrBreakupByTag[i].iAPTag;
                        m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iAPTag;
                    }
                    else if (m_iAccountTypes == AccountTypes.Others)
                    {
                        // For Others, the test uses the running total so far, not the final total.
                        // With rows of +100 and then -150, the first row takes the positive branch
                        // and the second row sees -50 and takes the negative branch. m_bInvType
                        // swaps which of the payable and receivable tags is used.
                        if (m_dAmount > 0)
                        {
                            if (m_bInvType)
                            {
                                arrBreakupFilter[i].iTag = m_arrBreakupByTag[i].iAPTag;
                                m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iAPTag;
                            }
                            else
                            {
                                arrBreakupFilter[i].iTag = m_arrBreakupByTag[i].iARTag;
                                m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iARTag;
                            }
                        }
                        else
                        {
                            if (m_bInvType)
                            {
                                arrBreakupFilter[i].iTag = m_arrBreakupByTag[i].iARTag;
                                m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iARTag;
                            }
                            else
                            {
                                arrBreakupFilter[i].iTag = m_arrBreakupByTag[i].iAPTag;
                                m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iAPTag;
                            }
                        }
                    }
                    arrBreakupFilter[i].iAccount = m_arrBreakupByTag[i].iAccount;
                    arrBreakupFilter[i].iProduct = m_arrBreakupByTag[i].iProduct;
                    // Every row is stamped with the customer id from the bill filter as its code,
                    // whatever the account type.
                    m_arrBreakupByTag[i].iCode = m_objBillFilter.iCustomerId;
                }

                // The displayed amounts are absolute values. Their sign survives only in
                // m_dAmount.
                tbAmountToAdjustInBaseCurrencyValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_dAmount));
                tbAmtToAdjInTransCurrencyValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(dOnTransCurrency));
                // The conversion rate shown is the first row's rate. An empty breakup array throws
                // here, and the catch reports it before the filter is assigned.
                tbConversionRateValue.Text = DecimalPrecisionVal.GetConversionStringValueWithNoOfDecimal(Math.Abs(m_arrBreakupByTag[0].mBAIDConversionRate));
                m_objBillFilter.BreakUpFilter = arrBreakupFilter;
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }

        /// <summary>
        /// Resolves the master type ids for against-reference and new-reference tags from
        /// transaction preferences, and reads the invoice-currency flag for receivables or
        /// payables. For Others, the choice depends on the sign of m_dAmount and on the
        /// adjust-bills combo selection. It returns false only after closing the window because an
        /// against-reference adjustment has no tag; an exception is reported and still gives true.
        /// </summary>
        bool AssignARAPTag()
        {
            try
            {
                //Added to implement Customer, Supplier, Employee and SalesPerson as a Tag.
                if (m_iAccountTypes == AccountTypes.Customer)
                {
                    m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.AccountReceivableTag);
                    m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.AccountReceivableTag);
                    bMaintainInInvoiceCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.MaintainInInvoiceCurrency));
                }
                else if (m_iAccountTypes == AccountTypes.Supplier)
                {
                    m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.AccountPaybleTag);
                    m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.AccountPaybleTag);
                    bMaintainInInvoiceCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.MaintainInInvoiceCurencyForAP));
                }
                else if (m_iAccountTypes == AccountTypes.Others)
                {
                    // m_dAmount must already be set by CalculateAdjustmentAmount. A positive
                    // amount with combo index 0 adjusts against receivables and creates new
                    // references under payables. A zero or negative amount with index 0 does the
                    // reverse.
                    if (m_dAmount > 0)
                    {
                        if (cboAdjustBills.SelectedIndex == 0)
                        {
                            m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.AccountReceivableTag);
                            m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.AccountPaybleTag);
                            bMaintainInInvoiceCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.MaintainInInvoiceCurrency));
                        }
                        else
                        {
                            m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.AccountPaybleTag);
                            m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.AccountPaybleTag);
                            bMaintainInInvoiceCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.MaintainInInvoiceCurencyForAP));
                        }
                    }
                    else
                    {
                        if (cboAdjustBills.SelectedIndex == 0)
                        {
                            m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.AccountPaybleTag);
                            m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.AccountReceivableTag);
                            bMaintainInInvoiceCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.MaintainInInvoiceCurencyForAP));
                        }
                        else
                        {
                            m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.AccountReceivableTag);
                            m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.AccountReceivableTag);
                            bMaintainInInvoiceCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, (int)TransPref.MaintainInInvoiceCurrency));
                        }
                    }
                }

                // A new-reference master type id of 0 or less means no tag is set in preferences.
                // That is fatal only for against-reference adjustments.
                if (m_iNewRefMasterTypeId > 0)
                {
                    IdNamePair[] objMasterList = (IdNamePair[])Application.Current.Properties["Masters"];
                    if (m_iNewRefMasterTypeId > 0)
                    {
                        // The master list comes from application properties under "Masters". If no
                        // entry matches the id, First throws; the catch only shows the message, so
                        // the method still returns true.
                        m_strNewRefTagName = objMasterList.Where(p => p.ID == m_iNewRefMasterTypeId).First().Name;
                        lblDepartment.Content = m_strNewRefTagName;
                        optDepartment.MasterTypeId = m_iNewRefMasterTypeId;
                        optDepartment.SelectedID = m_arrBreakupByTag[0].iTag;
                    }

                    if (m_iAgainstRefMasterTypeId > 0)
                        m_strAgainstRefTagName = objMasterList.Where(p => p.ID == m_iAgainstRefMasterTypeId).First().Name;

                    // The tag name stays null only if it was not filled on this or an earlier
                    // call. In that case the same "tag not assigned" message is shown as for a
                    // missing id.
                    if (m_objReferenceType == ReferenceType.AgainstReference && m_strNewRefTagName == null)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTagNotassignedinPreferencesforAccountReceivablesAccountPayables"), base.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        // Setting DialogResult to false closes the dialog as cancelled. Returning
                        // false stops RefreshScreenData before it fetches bills.
                        this.DialogResult = false;
                        this.Close();
                        return false;
                    }
                }
                else
                {
                    if (m_objReferenceType == ReferenceType.AgainstReference)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTagNotassignedinPreferencesforAccountReceivablesAccountPayables"), base.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        this.DialogResult = false;
                        this.Close();
                        return false;
                    }
                }
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }

            // Reached after a successful assignment and also after any caught exception.
            return true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // RefreshScreenData also returns false right after its own nested refresh for a combo
            // toggle, and in that case no text box is given focus.
            if (!RefreshScreenData())
                return;

            // The on-account box gets focus when it holds a positive amount; otherwise the new
            // reference box does. A blank box is read as 0.
            if (Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text) > 0)
                txtOnAccount.Focus();
            else if (Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) > 0)
                txtNewref.Focus();
            else
                txtNewref.Focus();
        }

        /// <summary>
        /// Drops against-invoice entries of the current master type when the breakup filter holds
        /// no nonzero tag. The tag test does not depend on the entry, so either every matching
        /// entry goes or none does. For non-against-reference screens, GetPendingOrders has already
        /// zeroed every filter tag, so the tag test passes. This method has no catch: a null
        /// BreakUpFilter throws into RefreshScreenData's catch.
        /// </summary>
        void RemoveChangedAgainstRefOnTagChange()
        {
            if (m_arrAdjustedReferences == null)
                return;

            System.Collections.Generic.List<BillAdjustment> lstAdj = new System.Collections.Generic.List<BillAdjustment>();
            lstAdj.AddRange(m_arrAdjustedReferences);

            for (int iAdjustLoop = 0; iAdjustLoop < lstAdj.Count; iAdjustLoop++)
            {
                if (lstAdj[iAdjustLoop].iRefType == (int)BillRefType.AgstSI && lstAdj[iAdjustLoop].iMasterTypeId == m_objBillFilter.iMasterTypeId && m_objBillFilter.BreakUpFilter.Where(i => i.iTag != 0).Select(i => i.iTag).Distinct().ToArray().Count() == 0)
                {
                    // Stepping the index back re-tests the entry that shifted into the removed
                    // slot. For entries [A,B] where both match, A is removed, B moves to index 0,
                    // and the index returns to 0 to remove it too.
                    lstAdj.RemoveAt(iAdjustLoop);
                    iAdjustLoop--;
                }
            }

            m_arrAdjustedReferences = lstAdj.ToArray();
        }

        /// <summary>
        /// Recomputes the whole screen. The steps are amount and tag breakup, local-currency
        /// display, tag masters, pending bills, adjusted references, then grids and totals. It
        /// returns false when AssignARAPTag closed the window or when a combo toggle ran a nested
        /// refresh; otherwise it returns true, even after a caught exception.
        /// </summary>
        bool RefreshScreenData()
        {
            try
            {
                // This must come first: AssignARAPTag reads m_dAmount, and GetPendingOrders sends
                // the BreakUpFilter built here.
                CalculateAdjustmentAmount();

                if (bUseLocalCurrency && m_iFATagId > 0)
                {
                    tbLocalConversionRateValue.Text = DecimalPrecisionVal.GetConversionStringValueWithNoOfDecimal(Convert.ToDecimal(m_DefaultCurrency.ExchangeRate));
                    // The local amount is the transaction-currency text just written by
                    // CalculateAdjustmentAmount times the default currency's exchange rate. For
                    // example, 50 at a rate of 3 shows 150.
                    tbAmtToAdjInLocalCurrencyValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text) * Convert.ToDecimal(m_DefaultCurrency.ExchangeRate));
                }
                else
                {
                    // The hidden local rate box holds 0, so the code that reads it gets a number.
                    tbLocalConversionRateValue.Text = "0";
                    stkLocalAmt.Visibility = Visibility.Collapsed;
                    stkLocalRate.Visibility = Visibility.Collapsed;
                }

                if (!AssignARAPTag())
                    return false;

                FormBreakupByTagData(m_arrBreakupByTag);
                GetPendingOrders();
                CheckForOnlyBaseCurrency();
                // This runs after GetPendingOrders, which may have zeroed the filter tags that it
                // tests.
                RemoveChangedAgainstRefOnTagChange();
                ClaculateNewReferenceAmount();
                GetAdjustedAmountAgainstNewRef();

                // The combo flips between 0 and 1, which changes tag selection for Others.
                // bChangeIndex is cleared before the nested refresh. The outer call then returns
                // false and skips the grid and total steps below, because the nested call has done
                // them.
                if (bChangeIndex && iChangeIndexCount <= 1)
                {
                    cboAdjustBills.SelectedIndex = cboAdjustBills.SelectedIndex == 0 ? 1 : 0;
                    bChangeIndex = false;
                    RefreshScreenData();
                    return false;
                }

                CreateAdjustmentGridColumns();

                txtblkAmountadjusted.Text = "0";
                txtblkAmounttobeadjust.Text = "0";

                if (m_objReferenceType == ReferenceType.AgainstReference)
                {
                    GetBreakupByTag();
                    CreateTagWiseBreakupGridColumns();

                    // Each pending bill's adjustment is checked against the tag breakup amounts
                    // that GetBreakupByTag just updated.
                    for (int i = 0; i < m_lstPendingBills.Count; i++)
                    {
                        CheckAdjustmentAmountWithBreakupAmount(i);
                    }
                }
                else if (m_objReferenceType == ReferenceType.OnInstallments)
                {
                    GetInstallments();
                    CalculateMinimumNoofInstallments();
                    CreateInstallmentGridColumns();
                    // Installments are recalculated when there is exactly one adjusted reference
                    // or no stored installments. Otherwise the stored installments are shown, with
                    // frequency and count taken from them.
                    if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length == 1)
                        CalculeteInstalments();
                    else if (m_arrInstallments == null)
                        CalculeteInstalments();
                    else
                    {
                        Int32 differenceofdays = 0;
                        // The spacing between the first two due dates sets the frequency. A single
                        // installment is treated as a 30-day gap.
                        if (m_arrInstallments.Length > 1)
                        {
                            Date objEstdtappointment = new Date(m_arrInstallments[0].dDueDate, GlobalPref.CalType);
                            Date objEndDate = new Date(m_arrInstallments[1].dDueDate, GlobalPref.CalType);
                            Date objStDate = new Date(m_arrInstallments[0].dDueDate, GlobalPref.CalType);
                            differenceofdays = objEndDate - objStDate;
                        }
                        else
                            differenceofdays = 30;

                        // A gap of 10 days gives index 1, 18 days gives 2, and 30 gives 3. A gap
                        // of exactly 21 matches the second range first and gives 2. Gaps under 7
                        // leave the frequency unchanged.
                        if (differenceofdays >= 7 && differenceofdays <= 14)
                            cmbRecFrequency.SelectedIndex = 1;
                        else if (differenceofdays >= 15 && differenceofdays <= 21)
                            cmbRecFrequency.SelectedIndex = 2;
                        else if (differenceofdays >= 21)
                            cmbRecFrequency.SelectedIndex = 3;
                        txtNoInstallment.Text = m_arrInstallments.Length.ToString();
                        fgInstallment.DataSource = m_arrInstallments;
                    }
                }

                // Adjusted equals the grid total of mAAIDBaseCurrency plus the new-reference and
                // on-account boxes, with a blank box read as 0. For example, a grid of 600, a new
                // reference of 300 and a blank on-account box give 900.
                txtblkAmountadjusted.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) + Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) + Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text));
                // Remaining equals the amount to adjust minus adjusted. With 1000 to adjust and
                // 900 adjusted, this shows 100.
                txtblkAmounttobeadjust.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(txtblkAmountadjusted.Text));
                // OK is enabled only when nothing remains to adjust, or when the amount to adjust
                // is zero. The 100 remaining in the example above disables it.
                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
                {
                    if (Convert.ToDecimal(txtblkAmounttobeadjust.Text) != 0)
                        btnOk.IsEnabled = false;
                    else
                        btnOk.IsEnabled = true;
                }
                else
                {
                    btnOk.IsEnabled = true;
                }
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
            // Reached both on success and after a caught exception.
            return true;
        }

        /// <summary>
        /// Prepares m_objBillFilter and asks the server for pending bills, then stores them in
        /// m_arrPendingBills and filters them. It depends on bMaintainInInvoiceCurrency and
        /// m_iAgainstRefMasterTypeId from AssignARAPTag, and on BreakUpFilter from
        /// CalculateAdjustmentAmount.
        /// </summary>
        private void GetPendingOrders()
        {
            try
            {
                // dAmount carries only 1 or -1, taken from m_bPositiveAmount, not the adjustment
                // amount.
                if (m_bPositiveAmount)
                    m_objBillFilter.dAmount = 1;
                else
                    m_objBillFilter.dAmount = -1;

                m_objBillFilter.iShowBills = cboShowBills.SelectedIndex;
                m_objBillFilter.bPendingInvoice = true;
                m_objBillFilter.bMaintainInInvoiceCurrency = bMaintainInInvoiceCurrency;
                // Outside against-reference mode, every filter tag and the master type are set to
                // 0. iMasterTypeId is zeroed inside the loop, so with a null or empty filter it
                // keeps its earlier value. These changes also affect the array held by
                // m_objBillFilter, which RemoveChangedAgainstRefOnTagChange reads later.
                if (m_objReferenceType != ReferenceType.AgainstReference)
                {
                    if (m_objBillFilter.BreakUpFilter != null)
                    for (int i = 0; i <= m_objBillFilter.BreakUpFilter.Length - 1; i++)
                    {
                        m_objBillFilter.BreakUpFilter[i].iTag = 0;
                        m_objBillFilter.iMasterTypeId = 0;
                    }
                }
                else
                    m_objBillFilter.iMasterTypeId = m_iAgainstRefMasterTypeId;
                // The returned data is cast to a bill array. A value of another type throws
                // InvalidCastException, which the catch reports, and m_arrPendingBills is then
                // left as it was.
                Output objOutput = GlobalPref.CallServeRequest(TransMethods.GetPendingBills, m_objBillFilter);
                m_arrPendingBills = (BillAdjustment[])objOutput.ReturnData;

                FilterPendingOrders();
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }

        /// <summary>
        /// Adds the base amount of each new-reference adjusted entry to the first breakup row with
        /// the same tag. An entry whose tag matches no row is not counted, and null entries are
        /// skipped. Amounts add to the row's existing value rather than replacing it.
        /// </summary>
        private void GetBreakupByTag()
        {
            try
            {
                Date dtToday = new Date();
                dtToday = dtToday.GetToday(GlobalPref.CalType);
                if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length > 0)
                {
                    for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                    {
                        if (m_arrAdjustedReferences[i] == null)
                            continue;

                        if (m_arrAdjustedReferences[i].iRefType == (int)BillRefType.NewRef)
                        {
                            // The break stops after the first matching row, so duplicate tags in
                            // the breakup receive nothing after the first.
                            for (int j = 0; j < m_arrBreakupByTag.Length; j++)
                            {
                                if (m_arrBreakupByTag[j].iTag == m_arrAdjustedReferences[i].iTag)
                                {
                                    m_arrBreakupByTag[j].mAAdIDBaseCurrency = m_arrBreakupByTag[j].mAAdIDBaseCurrency + m_arrAdjustedReferences[i].mAAdIDBaseCurrency;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }

        /// <summary>
        /// Builds installment rows from the new-reference adjusted entries, but only when there is
        /// more than one adjusted entry. m_arrInstallments is replaced only if at least one row was
        /// built; otherwise it keeps its previous value.
        /// </summary>
        private void GetInstallments()
        {
            try
            {
                Date dtToday = new Date();
                dtToday = dtToday.GetToday(GlobalPref.CalType);
                List<BillAdjustment> lstInstallments = new List<BillAdjustment>();

                if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length > 1)
                {
                    for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                    {
                        if (m_arrAdjustedReferences[i].iRefType == (int)BillRefType.NewRef)
                        {
                            BillAdjustment objbillAdjustment = new BillAdjustment();
                            objbillAdjustment.sReference = m_arrAdjustedReferences[i].sReference;
                            objbillAdjustment.iBodyId = m_arrAdjustedReferences[i].iBodyId;
                            objbillAdjustment.iRefType = m_arrAdjustedReferences[i].iRefType;
                            objbillAdjustment.iRef = m_arrAdjustedReferences[i].iRef;
                            objbillAdjustment.mBATDBaseCurrency = m_arrAdjustedReferences[i].mBATDBaseCurrency;
                            objbillAdjustment.dDueDate = m_arrAdjustedReferences[i].dDueDate;
                            objbillAdjustment.iTag = m_arrAdjustedReferences[i].iTag;
                            objbillAdjustment.iAccount = m_arrAdjustedReferences[i].iAccount;
                            objbillAdjustment.iProduct = m_arrAdjustedReferences[i].iProduct;
                            objbillAdjustment.iCode = m_arrAdjustedReferences[i].iCode;
                            objbillAdjustment.mBATDConversionRate = m_arrAdjustedReferences[i].mBATDConversionRate;
                            // The bill-currency amount is the base amount, rounded through the
                            // display formatter, divided by the shown conversion rate. For
                            // example, 500 at a rate of 2 gives 250. A rate text of 0 throws, and
                            // the catch reports it.
                            objbillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_arrAdjustedReferences[i].mBATDBaseCurrency)) / Convert.ToDecimal(tbConversionRateValue.Text);
                            objbillAdjustment.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                            // The local rate is parsed from its text box. When local currency is
                            // hidden RefreshScreenData fills that box with 0.
                            objbillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                            objbillAdjustment.mBATDLocalCurrency = objbillAdjustment.mBATDBillCurrency * objbillAdjustment.mBATDLocalConversionRate;
                            objbillAdjustment.mAAIDBaseCurrency = m_arrAdjustedReferences[i].mAAIDBaseCurrency;
                            objbillAdjustment.sNarration = m_arrAdjustedReferences[i].sNarration;
                            objbillAdjustment.NegetiveAmount = m_arrAdjustedReferences[i].NegetiveAmount;
                            lstInstallments.Add(objbillAdjustment);
                        }
                    }
                }

                // With no new-reference entries found, stored installments survive.
                // RefreshScreenData then shows those or recalculates when they are null.
                if (lstInstallments.ToArray().Length > 0)
                    m_arrInstallments = lstInstallments.ToArray();
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }
    }
}
