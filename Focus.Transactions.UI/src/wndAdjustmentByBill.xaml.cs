/*
 * Supports a bill-adjustment popup. It totals the tag breakup rows into a base-currency amount and
 * picks receivable or payable tags and reference preferences from the account type, the voucher
 * type and the amount's sign. It also checks whether the pending bills involve only base currency,
 * and lays the window out for base or invoice currency. The methods share window state instead of
 * passing values: CalculateAdjustmentAmount rebuilds m_dAmount, AssignARAPTag forces it to 1 or -1
 * when it is zero, GetRefType5Rows adds to it, and its sign is read when tags are chosen.
 * m_arrBreakupByTag is changed in place by CalculateAdjustmentAmount, which writes base amounts,
 * tags and a customer code, and by AdjustBreakUpByTagAmount, which matches on those tags. Most
 * methods catch every exception and show its message instead of passing it on.
 */
namespace Focus.Transactions.UI {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using FControls;
    using Focus.Common.DataStructs;
    using Focus.Transactions.DataStructs;
    using System.Collections.Generic;
    using Focus.TranSettings.DataStructs;

    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FPopupWindow {

        /// <summary>
        /// For each adjusted reference, finds the first breakup row with the same iTag. It also
        /// requires the same iAccount when m_bAccountNewRef is set and the same iProduct when
        /// m_bProductNewRef is set. On a match, a reference with iRefType 0 copies its iRef onto
        /// the row, and any other reference adds its mBATDBaseCurrency into the row's
        /// mAAIDBaseCurrency. Only the first matching row is touched for each reference, because
        /// every branch breaks after updating it.
        /// </summary>
        void AdjustBreakUpByTagAmount() {
            try {
                // A null or empty reference array leaves everything unchanged. A null
                // m_arrBreakupByTag with references present throws inside the try and is reported
                // by the catch.
                if (m_arrAdjustedReferences == null)
                    return;
                if (m_arrAdjustedReferences.Length <= 0)
                    return;
                else {
                    // With an empty breakup array the inner loop never runs, so no reference is
                    // zeroed either.
                    for (int i = 0; i < m_arrAdjustedReferences.Length; i++) {
                        for (int j = 0; j < m_arrBreakupByTag.Length; j++) {
                            // The four flag combinations differ only in which keys must match:
                            // both flags need tag, account and product; one flag adds only that
                            // key; neither needs the tag alone. Example: with m_bAccountNewRef
                            // true and m_bProductNewRef false, a reference with tag 7 and account
                            // 12 matches the first row holding tag 7 and account 12, whatever its
                            // product.
                            if (m_bAccountNewRef && m_bProductNewRef) {
                                if (m_arrBreakupByTag[j].iTag == m_arrAdjustedReferences[i].iTag && m_arrBreakupByTag[j].iAccount == m_arrAdjustedReferences[i].iAccount && m_arrBreakupByTag[j].iProduct == m_arrAdjustedReferences[i].iProduct) {
                                    if (m_arrAdjustedReferences[i].iRefType == 0) {
                                        m_arrBreakupByTag[j].iRef = m_arrAdjustedReferences[i].iRef;
                                        break;
                                    }
                                    else {
                                        // Accumulates rather than overwrites, so several
                                        // references matching the same row sum into it. Example:
                                        // two references of 40 and 60 landing on one row add 100
                                        // to its existing mAAIDBaseCurrency.
                                        m_arrBreakupByTag[j].mAAIDBaseCurrency = m_arrBreakupByTag[j].mAAIDBaseCurrency +
                                                                m_arrAdjustedReferences[i].mBATDBaseCurrency;
                                        break;
                                    }
                                }
                            }
                            else if (m_bAccountNewRef && !m_bProductNewRef) {
                                if (m_arrBreakupByTag[j].iTag == m_arrAdjustedReferences[i].iTag && m_arrBreakupByTag[j].iAccount == m_arrAdjustedReferences[i].iAccount) {
                                    if (m_arrAdjustedReferences[i].iRefType == 0) {
                                        m_arrBreakupByTag[j].iRef = m_arrAdjustedReferences[i].iRef;
                                        break;
                                    }
                                    else {
                                        m_arrBreakupByTag[j].mAAIDBaseCurrency = m_arrBreakupByTag[j].mAAIDBaseCurrency +
                                                                m_arrAdjustedReferences[i].mBATDBaseCurrency;
                                        break;
                                    }
                                }
                            }
                            else if (!m_bAccountNewRef && m_bProductNewRef) {
                                if (m_arrBreakupByTag[j].iTag == m_arrAdjustedReferences[i].iTag && m_arrBreakupByTag[j].iProduct == m_arrAdjustedReferences[i].iProduct) {
                                    if (m_arrAdjustedReferences[i].iRefType == 0) {
                                        m_arrBreakupByTag[j].iRef = m_arrAdjustedReferences[i].iRef;
                                        break;
                                    }
                                    else {
                                        m_arrBreakupByTag[j].mAAIDBaseCurrency = m_arrBreakupByTag[j].mAAIDBaseCurrency +
                                                                m_arrAdjustedReferences[i].mBATDBaseCurrency;
                                        break;
                                    }
                                }
                            }
                            else {
                                if (m_arrBreakupByTag[j].iTag == m_arrAdjustedReferences[i].iTag) {
                                    if (m_arrAdjustedReferences[i].iRefType == 0) {
                                        m_arrBreakupByTag[j].iRef = m_arrAdjustedReferences[i].iRef;
                                        break;
                                    }
                                    else {
                                        m_arrBreakupByTag[j].mAAIDBaseCurrency = m_arrBreakupByTag[j].mAAIDBaseCurrency +
                                                                m_arrAdjustedReferences[i].mBATDBaseCurrency;
                                        break;
                                    }
                                }
                            }
                            // Reached only when the last breakup row did not match, because every
                            // match breaks out first. It then clears this reference's base amount.
                            if (j == m_arrBreakupByTag.Length - 1) {
                                m_arrAdjustedReferences[i].mBATDBaseCurrency = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Every exception is shown to the user and swallowed, so rows updated before the
                // failure keep their new values.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sets m_bBaseCurrencyOnly and may clear m_RemoveDiscountColumn by looking at the pending
        /// bills. This method only ever sets m_RemoveDiscountColumn to false, so its starting value
        /// comes from outside this method.
        /// </summary>
        void CheckForOnlyBaseCurrency() {
            try {
                // No pending bills, null or empty, counts as base currency only.
                if (m_arrPendingBills == null) {
                    m_bBaseCurrencyOnly = true;
                    return;
                }
                else if (m_arrPendingBills.Length == 0) {
                    m_bBaseCurrencyOnly = true;
                    return;
                }
                int iCurrencyPrefValue;
                // The first bill's currency stands for the whole transaction when it is compared
                // with the base-currency preference.
                int iTransactionCurrencyId = m_arrPendingBills[0].iCurrencyId;
                m_bBaseCurrencyOnly = true;
                iCurrencyPrefValue = (int) Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.General, (int) GeneralPrefs.BaseCurrencyId);
                // A positive currency id that differs from the base currency marks the screen as
                // foreign currency at once, without checking the other bills' currencies.
                if (iCurrencyPrefValue != iTransactionCurrencyId && iTransactionCurrencyId > 0) {
                    m_bBaseCurrencyOnly = false;
                    // Any bill with a positive discount keeps the discount column. The amount
                    // checked is the transaction-currency one when bMaintainInInvoiceCurrency is
                    // set, otherwise the base one. This loop has no break, but since the flag only
                    // moves to false the result matches the breaking loop below.
                    for (int i = 0; i < m_arrPendingBills.Length; i++) {
                        if (bMaintainInInvoiceCurrency) {
                            if (m_arrPendingBills[i].dActualDiscountAmountTC > decimal.Zero) {
                                m_RemoveDiscountColumn = false;
                            }
                        }
                        else {
                            if (m_arrPendingBills[i].dActualDiscountAmount > decimal.Zero) {
                                m_RemoveDiscountColumn = false;
                            }
                        }
                    }
                    return;
                }
                else {
                    // Reached when the first bill is in base currency or has a non-positive id.
                    // Base-currency-only stays true only if every bill shares the first bill's
                    // currency. Example: bills in currencies 1, 1 and 3 clear the flag at the
                    // third bill and stop.
                    for (int i = 0; i < m_arrPendingBills.Length; i++) {
                        if (iTransactionCurrencyId != m_arrPendingBills[i].iCurrencyId) {
                            m_bBaseCurrencyOnly = false;
                            break;
                        }
                        else
                            m_bBaseCurrencyOnly = true;
                    }

                    // Stops at the first bill with a positive discount, since the flag can only go
                    // one way.
                    for (int i = 0; i < m_arrPendingBills.Length; i++) {
                        if (bMaintainInInvoiceCurrency) {
                            if (m_arrPendingBills[i].dActualDiscountAmountTC > decimal.Zero) {
                                m_RemoveDiscountColumn = false;
                                break;
                            }
                        }
                        else {
                            if (m_arrPendingBills[i].dActualDiscountAmount > decimal.Zero) {
                                m_RemoveDiscountColumn = false;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);

            }
        }

        /// <summary>
        /// Rebuilds m_dAmount from zero as the base-currency total of all breakup rows. In the same
        /// pass it fills a BreakUpFilter for each row with its tag, account and product, and writes
        /// the chosen tag and the customer id back into the row. It then shows the totals and
        /// attaches the filters to m_objBillFilter.
        /// </summary>
        void CalculateAdjustmentAmount() {
            try {
                BreakUpFilter[] arrBreakUpFilter = new BreakUpFilter[m_arrBreakupByTag.Length];
                // Sums invoice-currency amounts. After the loop it is replaced by the base total
                // when amounts are not kept in invoice currency.
                decimal dBaseTotalAmountSummary = 0;
                m_dAmount = 0.0M;
                for (int i = 0; i < m_arrBreakupByTag.Length; i++) {
                    arrBreakUpFilter[i] = new BreakUpFilter();
                    // A row with no base amount yet gets one derived from its invoice amount times
                    // its conversion rate. The four sign branches below all do the same thing, so
                    // any nonzero invoice amount is added whatever m_bPositiveAmount is, and a
                    // zero one adds nothing.
                    if (m_arrBreakupByTag[i].mBATDBaseCurrency == 0) {
                        if (!m_bPositiveAmount && m_arrBreakupByTag[i].mBAIDInvoiceCurrency > 0) {
                            m_dAmount += (m_arrBreakupByTag[i].mBAIDInvoiceCurrency * m_arrBreakupByTag[i].mBAIDConversionRate);
                            dBaseTotalAmountSummary += m_arrBreakupByTag[i].mBAIDInvoiceCurrency;
                        }
                        else if (!m_bPositiveAmount && m_arrBreakupByTag[i].mBAIDInvoiceCurrency < 0) {
                            m_dAmount += (m_arrBreakupByTag[i].mBAIDInvoiceCurrency * m_arrBreakupByTag[i].mBAIDConversionRate);
                            dBaseTotalAmountSummary += m_arrBreakupByTag[i].mBAIDInvoiceCurrency;
                        }
                        else if (m_bPositiveAmount && m_arrBreakupByTag[i].mBAIDInvoiceCurrency < 0) {
                            m_dAmount += (m_arrBreakupByTag[i].mBAIDInvoiceCurrency * m_arrBreakupByTag[i].mBAIDConversionRate);
                            dBaseTotalAmountSummary += m_arrBreakupByTag[i].mBAIDInvoiceCurrency;
                        }
                        else if (m_bPositiveAmount && m_arrBreakupByTag[i].mBAIDInvoiceCurrency > 0) {
                            m_dAmount += (m_arrBreakupByTag[i].mBAIDInvoiceCurrency * m_arrBreakupByTag[i].mBAIDConversionRate);
                            dBaseTotalAmountSummary += m_arrBreakupByTag[i].mBAIDInvoiceCurrency;
                        }
                        // Stores the derived base amount on the row, so a nonzero result sends
                        // this row to the else branch on the next call. Example: invoice amount
                        // 100 at rate 1.5 adds 150 to m_dAmount and 100 to the summary, and stores
                        // 150.
                        m_arrBreakupByTag[i].mBATDBaseCurrency = (m_arrBreakupByTag[i].mBAIDInvoiceCurrency *
                                                    m_arrBreakupByTag[i].mBAIDConversionRate);
                    }
                    else {
                        // A row that already has a base amount contributes it directly, while the
                        // summary still adds the invoice amount. With a nonzero base amount one of
                        // these four branches always matches.
                        if (!m_bPositiveAmount && m_arrBreakupByTag[i].mBATDBaseCurrency > 0) {
                            m_dAmount += (m_arrBreakupByTag[i].mBATDBaseCurrency);
                            dBaseTotalAmountSummary += m_arrBreakupByTag[i].mBAIDInvoiceCurrency;
                        }
                        else if (!m_bPositiveAmount && m_arrBreakupByTag[i].mBATDBaseCurrency < 0) {
                            m_dAmount += (m_arrBreakupByTag[i].mBATDBaseCurrency);
                            dBaseTotalAmountSummary += m_arrBreakupByTag[i].mBAIDInvoiceCurrency;
                        }
                        else if (m_bPositiveAmount && m_arrBreakupByTag[i].mBATDBaseCurrency < 0) {
                            m_dAmount += (m_arrBreakupByTag[i].mBATDBaseCurrency);
                            dBaseTotalAmountSummary += m_arrBreakupByTag[i].mBAIDInvoiceCurrency;
                        }
                        else if (m_bPositiveAmount && m_arrBreakupByTag[i].mBATDBaseCurrency > 0) {
                            m_dAmount += (m_arrBreakupByTag[i].mBATDBaseCurrency);
                            dBaseTotalAmountSummary += m_arrBreakupByTag[i].mBAIDInvoiceCurrency;
                        }
                    }
                    // Picks the receivable or payable tag for the row. The Sales and Purchase
                    // tests come before All, so a SalesReturn voucher gets the receivable tag even
                    // on an All account. For an account type matching none of the three tests, the
                    // filter's and the row's iTag are left as they were.
                    if (m_iAccountTypes == AccountTypes.Sales || m_iVTType == VTTYPE.SalesReturn) {
                        arrBreakUpFilter[i].iTag = m_arrBreakupByTag[i].iARTag;
                        m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iARTag;
                    }
                    else if (m_iAccountTypes == AccountTypes.Purchase || m_iVTType == VTTYPE.PurchaseReturn) {
                        arrBreakUpFilter[i].iTag = m_arrBreakupByTag[i].iAPTag;
                        m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iAPTag;
                    }
                    else if (m_iAccountTypes == AccountTypes.All) {
                        // On an All account the choice follows the sign of the running m_dAmount,
                        // which covers only the rows up to this one, so rows in one call can get
                        // different tags if the total changes sign partway. A positive total on a
                        // sales voucher, or a negative one on a non-sales voucher, selects the
                        // payable tag; the opposite pairs select the receivable tag.
                        if ((m_dAmount > 0M && FConvert.IsItSales((int) m_iVTType)) || (m_dAmount < 0M && !FConvert.IsItSales((int) m_iVTType))) {
                            arrBreakUpFilter[i].iTag = m_arrBreakupByTag[i].iAPTag;
                            m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iAPTag;
                        }
                        else if ((m_dAmount < 0M && FConvert.IsItSales((int) m_iVTType)) || (m_dAmount > 0M && !FConvert.IsItSales((int) m_iVTType))) {
                            arrBreakUpFilter[i].iTag = m_arrBreakupByTag[i].iARTag;
                            m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iARTag;
                        }
                        else {
                            // A zero running total falls back on the voucher type: expense claim
                            // returns use the payable tag, and every other type, expense claims
                            // included, uses the receivable tag.
                            if (m_iVTType == VTTYPE.ExpenseClaim) {
                                arrBreakUpFilter[i].iTag = m_arrBreakupByTag[i].iARTag;
                                m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iARTag;
                            }
                            else if (m_iVTType == VTTYPE.ExpenseClaimReturn) {
                                arrBreakUpFilter[i].iTag = m_arrBreakupByTag[i].iAPTag;
                                m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iAPTag;
                            }
                            else {
                                arrBreakUpFilter[i].iTag = m_arrBreakupByTag[i].iARTag;
                                m_arrBreakupByTag[i].iTag = m_arrBreakupByTag[i].iARTag;
                            }
                        }
                    }
                    arrBreakUpFilter[i].iAccount = m_arrBreakupByTag[i].iAccount;
                    arrBreakUpFilter[i].iProduct = m_arrBreakupByTag[i].iProduct;
                    // Every row is stamped with the customer id from the bill filter.
                    m_arrBreakupByTag[i].iCode = m_objBillFilter.iCustomerId;
                }
                // Without invoice-currency maintenance, the transaction-currency box shows the
                // same base total.
                if (this.bMaintainInInvoiceCurrency == false) {
                    dBaseTotalAmountSummary = m_dAmount;
                }

                // Both totals are shown as absolute values, and the sign is kept only in
                // m_dAmount. The transaction-currency figure uses that currency's round-off,
                // rounding type and decimal count. The conversion rate is shown with 4.
                tbAmountToAdjustInBaseCurrencyValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_dAmount), 0);
                tbAmtToAdjInTransCurrencyValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(dBaseTotalAmountSummary), Convert.ToDouble(m_TransactionCurrency.GeneralRoundOff), m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);
                tbConversionRateValue.Text = DecimalPrecisionVal.GetConversionStringValueWithNoOfDecimal(Math.Abs(m_objBillFilter.dRate), 4);
                // With nothing to adjust, the new-reference and on-account inputs are disabled.
                // m_bBeforeAmount re-enables only the new-reference pair.
                if (m_dAmount == 0) {
                    txtNewref.IsEnabled = false;
                    txtNewrefTranCurr.IsEnabled = false;
                    txtOnAccount.IsEnabled = false;
                    txtOnAccountTranCurr.IsEnabled = false;
                    if (m_bBeforeAmount) {
                        txtNewref.IsEnabled = true;
                        txtNewrefTranCurr.IsEnabled = true;
                    }
                }
                // Assigned only after every row is processed, so an exception partway leaves the
                // earlier filter array in place.
                m_objBillFilter.BreakUpFilter = arrBreakUpFilter;
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Chooses between the two tag ids for a new reference. Unlike the against-reference
        /// variant, it tests All first and reads the sign of m_objBillFilter.dAmount rather than
        /// m_dAmount. In the branch where they apply, CreditNote and SalesReturn force the
        /// receivable tag, and DebitNote and PurchaseReturn force the payable tag.
        /// </summary>
        int GetARAPNewRefTagValue(int iARTag, int iAPTag) {
            try {
                if (m_iAccountTypes == AccountTypes.All) {
                    if ((m_objBillFilter.dAmount > 0M && FConvert.IsItSales((int) m_iVTType)) || (m_objBillFilter.dAmount < 0M && !FConvert.IsItSales((int) m_iVTType))) {
                        if (m_iVTType == VTTYPE.CreditNote || m_iVTType == VTTYPE.SalesReturn) {
                            return iARTag;
                        }
                        else {
                            return iAPTag;
                        }
                    }
                    else if ((m_objBillFilter.dAmount < 0M && FConvert.IsItSales((int) m_iVTType)) || (m_objBillFilter.dAmount > 0M && !FConvert.IsItSales((int) m_iVTType))) {
                        if (m_iVTType == VTTYPE.DebitNote || m_iVTType == VTTYPE.PurchaseReturn) {
                            return iAPTag;
                        }
                        else {
                            return iARTag;
                        }
                    }
                }
                else if (m_iAccountTypes == AccountTypes.Sales || m_iVTType == VTTYPE.SalesReturn) {
                    return iARTag;
                }
                else if (m_iAccountTypes == AccountTypes.Purchase || m_iVTType == VTTYPE.PurchaseReturn) {
                    return iAPTag;
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
            // A zero amount on an All account, an account type matching none of the tests, or an
            // exception all end here with 0.
            return 0;
        }

        /// <summary>
        /// Makes the same choice for an against reference, driven by the sign of m_dAmount. Sales
        /// and Purchase are tested before All, and there are no voucher-type overrides. Example: on
        /// an All account with a sales voucher other than SalesReturn and m_dAmount of -250, it
        /// returns iARTag.
        /// </summary>
        int GetARAPAgainstRefTagValue(int iARTag, int iAPTag) {
            try {
                if (m_iAccountTypes == AccountTypes.Sales || m_iVTType == VTTYPE.SalesReturn) {
                    return iARTag;
                }
                else if (m_iAccountTypes == AccountTypes.Purchase || m_iVTType == VTTYPE.PurchaseReturn) {
                    return iAPTag;
                }
                else if (m_iAccountTypes == AccountTypes.All) {
                    if ((m_dAmount > 0M && FConvert.IsItSales((int) m_iVTType)) || (m_dAmount < 0M && !FConvert.IsItSales((int) m_iVTType))) {
                        return iAPTag;
                    }
                    else if ((m_dAmount < 0M && FConvert.IsItSales((int) m_iVTType)) || (m_dAmount > 0M && !FConvert.IsItSales((int) m_iVTType))) {
                        return iARTag;
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Loads from preferences the reference master type ids and whether amounts are kept in
        /// invoice currency. It picks the receivable or payable settings by the same branching as
        /// GetARAPNewRefTagValue, but using m_dAmount. It then resolves the tag name, may promote
        /// the reference type to Bill, and switches the layout between base and invoice currency.
        /// </summary>
        bool AssignARAPTag(bool bFromIniatialize=false) {
            try {
                // A zero amount would match neither sign test, so it is replaced by 1 or -1 from
                // m_bPositiveAmount. The change stays in m_dAmount after the method returns.
                if (m_dAmount == 0M) {
                    m_dAmount = m_bPositiveAmount ? 1 : -1;
                }
                if (m_iAccountTypes == AccountTypes.All) {
                    if ((m_dAmount > 0M && FConvert.IsItSales((int) m_iVTType)) || (m_dAmount < 0M && !FConvert.IsItSales((int) m_iVTType))) {
                        if (m_iVTType == VTTYPE.CreditNote || m_iVTType == VTTYPE.SalesReturn) {
                            m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences,
                                                        PreferenceCategories.References,
                                                        (int) ReferencePrefs.AccountReceivablesRefMasterTypeId);
                            // Each branch reads both master type ids from the same preference, so
                            // the against and new ids end up equal.
                            m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences,
                                                        PreferenceCategories.References,
                                                        (int) ReferencePrefs.AccountReceivablesRefMasterTypeId);
                            bMaintainInInvoiceCurrency = Convert.ToBoolean(
                                                        Preference.GetValue(GlobalPref.Preferences,
                                                        PreferenceCategories.References,
                                                        (int) ReferencePrefs.MaintainAccountReceivablesInInvoiceCurrency));
                        }
                        else {
                            m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences,
                                                            PreferenceCategories.References,
                                                            (int) ReferencePrefs.AccountPayablesRefMasterTypeId);
                            m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences,
                                                            PreferenceCategories.References,
                                                            (int) ReferencePrefs.AccountPayablesRefMasterTypeId);
                            bMaintainInInvoiceCurrency = Convert.ToBoolean(
                                                         Preference.GetValue(GlobalPref.Preferences,
                                                         PreferenceCategories.References,
                                                         (int) ReferencePrefs.MaintainAccountPayablesInInvoiceCurrency));
                        }
                    }
                    else if ((m_dAmount < 0M && FConvert.IsItSales((int) m_iVTType)) || (m_dAmount > 0M && !FConvert.IsItSales((int) m_iVTType))) {
                        if (m_iVTType == VTTYPE.DebitNote || m_iVTType == VTTYPE.PurchaseReturn) {
                            m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences,
                                                            PreferenceCategories.References,
                                                            (int) ReferencePrefs.AccountPayablesRefMasterTypeId);
                            m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences,
                                                            PreferenceCategories.References,
                                                            (int) ReferencePrefs.AccountPayablesRefMasterTypeId);
                            bMaintainInInvoiceCurrency = Convert.ToBoolean(
                                                         Preference.GetValue(GlobalPref.Preferences,
                                                         PreferenceCategories.References,
                                                         (int) ReferencePrefs.MaintainAccountPayablesInInvoiceCurrency));
                        }
                        else {
                            m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences,
                                                            PreferenceCategories.References,
                                                            (int) ReferencePrefs.AccountReceivablesRefMasterTypeId);
                            m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences,
                                                            PreferenceCategories.References,
                                                            (int) ReferencePrefs.AccountReceivablesRefMasterTypeId);
                            bMaintainInInvoiceCurrency = Convert.ToBoolean(
                                                         Preference.GetValue(GlobalPref.Preferences,
                                                         PreferenceCategories.References,
                                                         (int) ReferencePrefs.MaintainAccountReceivablesInInvoiceCurrency));
                        }
                    }
                }
                else if (m_iAccountTypes == AccountTypes.Sales || m_iVTType == VTTYPE.SalesReturn) {
                    m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences,
                                                PreferenceCategories.References,
                                                (int) ReferencePrefs.AccountReceivablesRefMasterTypeId);
                    m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences,
                                                PreferenceCategories.References,
                                                (int) ReferencePrefs.AccountReceivablesRefMasterTypeId);
                    bMaintainInInvoiceCurrency = Convert.ToBoolean(
                                                Preference.GetValue(GlobalPref.Preferences,
                                                PreferenceCategories.References,
                                                (int) ReferencePrefs.MaintainAccountReceivablesInInvoiceCurrency));
                }
                else if (m_iAccountTypes == AccountTypes.Purchase || m_iVTType == VTTYPE.PurchaseReturn) {
                    m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences,
                                                    PreferenceCategories.References,
                                                    (int) ReferencePrefs.AccountPayablesRefMasterTypeId);
                    m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences,
                                                    PreferenceCategories.References,
                                                    (int) ReferencePrefs.AccountPayablesRefMasterTypeId);
                    bMaintainInInvoiceCurrency = Convert.ToBoolean(
                                                 Preference.GetValue(GlobalPref.Preferences,
                                                 PreferenceCategories.References,
                                                 (int) ReferencePrefs.MaintainAccountPayablesInInvoiceCurrency));
                }
                // The name lookup only happens when a new-reference master type is configured.
                // First throws if the id is missing from the "Masters" list; the catch then shows
                // the message, and the method still returns true.
                if (m_iNewRefMasterTypeId > 0) {
                    IdNamePair[] arrMasterTypes = (IdNamePair[]) Application.Current.Properties["Masters"];
                    if (m_iNewRefMasterTypeId > 0) {
                        m_strNewRefTagName = (from p in arrMasterTypes where p.ID == m_iNewRefMasterTypeId select p.Name).First();
                        lblDepartment.Content = m_strNewRefTagName;
                        optDepartment.MasterTypeId = m_iNewRefMasterTypeId;
                        // Preselects the tag of the first breakup row, so an empty breakup array
                        // throws here.
                        optDepartment.SelectedID = m_arrBreakupByTag[0].iTag;
                    }
                    if (m_iAgainstRefMasterTypeId > 0) {
                        m_strAgainstRefTagName = (from p in arrMasterTypes where p.ID == m_iAgainstRefMasterTypeId select p.Name).First();
                    }
                    // For a Bill reference with no tag name, closes the dialog with DialogResult
                    // false unless called during initialization. Either way it returns false, the
                    // method's only false result.
                    if (m_objReferenceType == ReferenceType.Bill && m_strNewRefTagName == null) {
                        if (!bFromIniatialize)
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTagNotassignedinPreferencesforAccountReceivablesAccountPayables"), this.Title, MessageBoxButton.OK, MessageBoxImage.Stop);
                            this.DialogResult = false;
                            this.Close();
                        }
                        return false;
                    }
                }
                // A reference type of None becomes Bill when either master type id is set and
                // m_bInvType is true.
                if (m_objReferenceType == ReferenceType.None) {
                    if (m_iAgainstRefMasterTypeId > 0 || m_iNewRefMasterTypeId > 0) {
                        if (m_bInvType == true) {
                            m_objReferenceType = ReferenceType.Bill;
                        }
                    }
                }
                // Invoice-currency mode shows only the transaction-currency new-reference box and
                // hides the on-account inputs. It collapses the adjust-bills group and moves the
                // show-bills group into column 0. The amount-to-be-adjusted pair is hidden while
                // m_bBeforeAmount is set.
                if (bMaintainInInvoiceCurrency == true) {
                    txtNewrefTranCurr.Visibility = Visibility.Visible;
                    txtNewref.Visibility = Visibility.Hidden;
                    txtOnAccountTranCurr.Visibility = Visibility.Hidden;
                    txtOnAccount.Visibility = Visibility.Hidden;
                    lblOnAccount.Visibility = Visibility.Hidden;
                    grpAdjustBills.Visibility = Visibility.Collapsed;
                    Grid.SetColumn(grpShowBills, 0);
                    lblAmountAdjustedInBaseCurrency.Visibility = Visibility.Collapsed;
                    txtblkAmountadjusted.Visibility = Visibility.Collapsed;
                    lblAmountAdjustedInTranCurrency.Visibility = Visibility.Visible;
                    txtblkAmountadjustedTranCurr.Visibility = Visibility.Visible;
                    lblAmountToBeAdjustedInBaseCurrency.Visibility = Visibility.Collapsed;
                    txtblkAmounttobeadjust.Visibility = Visibility.Collapsed;
                    lblAmountToBeAdjustedInTranCurrency.Visibility = Visibility.Visible;
                    if (m_bBeforeAmount) {
                        txtblkAmounttobeadjustTranCurr.Visibility = Visibility.Collapsed;
                        lblAmountToBeAdjustedInTranCurrency.Visibility = Visibility.Collapsed;
                    }
                    else {
                        txtblkAmounttobeadjustTranCurr.Visibility = Visibility.Visible;
                        lblAmountToBeAdjustedInTranCurrency.Visibility = Visibility.Visible;
                    }
                }
                else {
                    // Base-currency mode shows the base new-reference and on-account boxes and the
                    // conversion-rate grids, and hides every transaction-currency amount field.
                    txtNewrefTranCurr.Visibility = Visibility.Collapsed;
                    txtNewref.Visibility = Visibility.Visible;
                    txtOnAccountTranCurr.Visibility = Visibility.Collapsed;
                    txtOnAccount.Visibility = Visibility.Visible;
                    grdConversionRate.Visibility = Visibility.Visible;
                    grdConversionValue.Visibility = Visibility.Visible;
                    lblAmountAdjustedInBaseCurrency.Visibility = Visibility.Visible;
                    txtblkAmountadjusted.Visibility = Visibility.Visible;
                    lblAmountAdjustedInTranCurrency.Visibility = Visibility.Collapsed;
                    txtblkAmountadjustedTranCurr.Visibility = Visibility.Collapsed;
                    if (m_bBeforeAmount) {
                        txtblkAmounttobeadjust.Visibility = Visibility.Collapsed;
                        lblAmountToBeAdjustedInBaseCurrency.Visibility = Visibility.Collapsed;
                    }
                    else {
                        txtblkAmounttobeadjust.Visibility = Visibility.Visible;
                        lblAmountToBeAdjustedInBaseCurrency.Visibility = Visibility.Visible;
                    }
                    lblAmountToBeAdjustedInTranCurrency.Visibility = Visibility.Collapsed;
                    txtblkAmounttobeadjustTranCurr.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
            // Also reached after any caught exception.
            return true;
        }

        /// <summary>
        /// After RefreshScreenData succeeds, focuses the first useful input, closes the window if
        /// the tag was changed, then recalculates for the exchange rate.
        /// </summary>
        void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!RefreshScreenData())
                return;
            // The on-account box gets focus when it holds a positive amount; otherwise the
            // new-reference box does. The transaction-currency box is chosen when invoice currency
            // is maintained. Both branches without on-account give the same focus.
            if (Convert.ToDecimal(txtOnAccount.Text) > 0M) {
                if (bMaintainInInvoiceCurrency == true) {
                    txtOnAccountTranCurr.Focus();
                }
                else {
                    txtOnAccount.Focus();
                }
            }
            else if (Convert.ToDecimal(txtNewref.Text) > 0M) {
                if (bMaintainInInvoiceCurrency == true) {
                    txtNewrefTranCurr.Focus();
                }
                else {
                    txtNewref.Focus();
                }
            }
            else {
                if (bMaintainInInvoiceCurrency == true) {
                    txtNewrefTranCurr.Focus();
                }
                else {
                    txtNewref.Focus();
                }
            }
            // A changed tag ends the dialog with DialogResult false after the message.
            if (m_bTagChanged) {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCannotChangeTag"), this.Title, MessageBoxButton.OK, MessageBoxImage.Stop);
                this.DialogResult = false;
                this.Close();
            }
            // The using block disposes the OverrideCursor even if the recalculation throws.
            using (OverrideCursor objCursor = new OverrideCursor(Cursors.Wait)) {
            ReCalculateOnExchangeRateChange();
            }
        }

        /// <summary>
        /// Returns a new list holding only the adjusted references of type NewRef. It adds each
        /// kept reference's mAAIDBaseCurrency onto m_dAmount, which it does not reset first.
        /// Example: references NewRef 50, another type, and NewRef 20 give two rows and raise
        /// m_dAmount by 70.
        /// </summary>
        List<BillAdjustment> GetRefType5Rows() {
            List<BillAdjustment> objAdjustmentsWithType5 = new List<BillAdjustment>();
            // A null reference array returns an empty list and leaves m_dAmount unchanged.
            if (m_arrAdjustedReferences == null) return objAdjustmentsWithType5;
            // Filtering works on this list, so m_arrAdjustedReferences itself keeps all its
            // entries.
            objAdjustmentsWithType5.AddRange(m_arrAdjustedReferences);
            for (int i = 0; i < objAdjustmentsWithType5.Count;i++ ) {
                if (objAdjustmentsWithType5[i].iRefType != (int)BiilAdjustmentRefTypes.NewRef) {
                    objAdjustmentsWithType5.RemoveAt(i);
                    // Stepping i back after RemoveAt makes sure the next element, now shifted into
                    // slot i, is still checked.
                    i--;
                }
                else {
                    m_dAmount += objAdjustmentsWithType5[i].mAAIDBaseCurrency;
                }
            }

            return objAdjustmentsWithType5;
        }

    }
}
