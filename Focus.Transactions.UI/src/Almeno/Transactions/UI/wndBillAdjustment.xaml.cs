/*
 * Turns what the user entered in the bill-adjustment dialog into a list of BillAdjustment entries,
 * and records whether the dialog was confirmed or cancelled. OK first scans the earlier
 * adjustments to find the new-reference and on-account numbers. It then builds entries in one of
 * three ways, chosen by m_objReferenceType: rows from the installment grid, rows from the tag-wise
 * breakup grid, or up to two entries made from the new-reference and on-account amount boxes.
 * After that it appends the pending bills that carry adjusted amounts. While it runs, the field
 * m_dAmount is used as a running total, and it is divided by the conversion rate at the end. The
 * result is stored in m_arrAdjustedBills and DialogResult is set to true; if any exception occurs,
 * m_dAmount is restored and the message is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using FControls;
using Focus.Common.Extensions;
using Focus.Common.DataStructs;
using Focus.Common;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndBillAdjustment.xaml
    /// </summary>
    public partial class wndBillAdjustment : FPopupWindow
    {
        #region Functions

        /// <summary>
        /// Confirms the dialog. Every amount is read again from the text boxes with
        /// Convert.ToDecimal, so text that is not a number throws a FormatException and ends in the
        /// catch at the bottom. When that happens m_dAmount is rolled back and the window stays
        /// open. On success, m_arrAdjustedBills and m_dAmount hold what the caller reads after the
        /// dialog closes.
        /// </summary>
        private void OK()
        {
            // Keeps the starting total so the catch block can undo any amounts the loops below
            // have already added to m_dAmount.
            decimal dAmountAtStart = m_dAmount;
            try
            {
                // Empty boxes are set to "0" before any parsing, because Convert.ToDecimal would
                // throw on an empty string and every later comparison with zero reads these two
                // boxes.
                if (txtNewref.Text == string.Empty)
                {
                    txtNewref.Text = "0";
                }
                if (txtOnAccount.Text == string.Empty)
                {
                    txtOnAccount.Text = "0";
                }
                // Running total of the mAAdIDBaseCurrency amounts. It grows only inside the
                // pending-bills loop near the end of the method.
                decimal dTotalAdjustmentBaseCurrency = 0;
                // All of the work below runs only when CheckAdjustments returns true. Otherwise
                // nothing is built, m_dAmount is left as it was, and the dialog stays open,
                // although the emptied boxes may already have been changed to "0".
                if (CheckAdjustments())
                {
                    BillAdjustment[] arrCurrentReferences= null;
                    List<BillAdjustment> arrAdjustedBills = new List<BillAdjustment>();
                    // Reference numbers taken from the earlier adjustments; 0 means none was
                    // found. Later code treats a value above 0 as a sign that a new reference or
                    // on-account entry already exists.
                    long lNewRef = 0;
                    long lOnAccount = 0;

                    // Only rows flagged CurrentRow are looked at. When several such rows share a
                    // type, each match overwrites the one before, so the last NEWREF row sets
                    // lNewRef and the last NONE row sets lOnAccount.
                    if (m_arrAdjustedReferences != null)
                    {
                        for (int iCnt = 0; iCnt < m_arrAdjustedReferences.Length; iCnt++)
                        {
                            if (m_arrAdjustedReferences[iCnt].CurrentRow)
                            {
                                if (m_arrAdjustedReferences[iCnt].iRefType == (int)enumRefType.NEWREF)
                                {
                                    lNewRef = m_arrAdjustedReferences[iCnt].iRef;
                                }
                                else if (m_arrAdjustedReferences[iCnt].iRefType == (int)enumRefType.NONE)
                                {
                                    lOnAccount = m_arrAdjustedReferences[iCnt].iRef;
                                }
                            }

                        }
                    }

                    // Installment mode: every BillAdjustment row in fgInstallment becomes an entry
                    // and gets its reference, customer, rates and sign filled in.
                    if (m_objReferenceType == ReferenceType.BILLAGAINSTINSTALLMENTS)// Bill Against Installments
                    {
                        // The branch runs only when at least one of the two amount boxes is above
                        // zero and the grid has a data source. If the data source is not an object
                        // array, the cast throws and the catch handles it.
                        if ((Convert.ToDecimal(txtNewref.Text) > 0 || Convert.ToDecimal(txtOnAccount.Text) > 0) && ((Object[])fgInstallment.DataSource) != null)
                        {

                            // OfType drops any grid item that is not a BillAdjustment, so iCnt
                            // counts only the bill rows.
                            arrCurrentReferences = ((Object[])fgInstallment.DataSource).OfType<BillAdjustment>().ToArray();

                            for (int iCnt = 0; iCnt < arrCurrentReferences.Length; iCnt++)
                            {
                                if (m_arrAdjustedReferences != null)
                                {
                                    // Earlier adjustments are paired with grid rows by position.
                                    // Row 0 takes its reference from m_arrAdjustedReferences[0],
                                    // and so on. If the earlier entry at that position is neither
                                    // NEWREF nor NONE, the row keeps the reference fields it
                                    // already had.
                                    if (m_arrAdjustedReferences.Length > iCnt)
                                    {
                                        if (m_arrAdjustedReferences[iCnt].iRefType == (int)enumRefType.NEWREF)
                                        {
                                            arrCurrentReferences[iCnt].iRef = m_arrAdjustedReferences[iCnt].iRef;
                                            arrCurrentReferences[iCnt].iRefType = (int)enumRefType.NEWREF;

                                        }
                                        else if (m_arrAdjustedReferences[iCnt].iRefType == (int)enumRefType.NONE)
                                        {
                                            arrCurrentReferences[iCnt].iRef = m_arrAdjustedReferences[iCnt].iRef;
                                            arrCurrentReferences[iCnt].iRefType = 2;
                                        }
                                    }
                                    else
                                    {
                                        // Rows past the end of the earlier adjustments get
                                        // reference 0. Their type is NEWREF when a new reference
                                        // exists or the new-reference box is above zero, and
                                        // ONACCOUNT otherwise.
                                        if (lNewRef > 0 || Convert.ToDecimal(txtNewref.Text) > 0)
                                        {
                                            arrCurrentReferences[iCnt].iRef = 0;
                                            arrCurrentReferences[iCnt].iRefType = (int)enumRefType.NEWREF;
                                        }
                                        else
                                        {
                                            arrCurrentReferences[iCnt].iRef = 0;
                                            arrCurrentReferences[iCnt].iRefType = (int)enumRefType.ONACCOUNT;
                                        }
                                    }
                                }
                                else
                                {
                                    if (lNewRef > 0 || Convert.ToDecimal(txtNewref.Text) > 0)
                                    {
                                        arrCurrentReferences[iCnt].iRef = 0;
                                        arrCurrentReferences[iCnt].iRefType = (int)enumRefType.NEWREF;
                                    }
                                    else
                                    {
                                        arrCurrentReferences[iCnt].iRef = 0;
                                        arrCurrentReferences[iCnt].iRefType = (int)enumRefType.ONACCOUNT;
                                    }
                                }
                                arrCurrentReferences[iCnt].iCode = m_objBillFilter.iCustomerId;
                                // The base amount is converted to bill currency by dividing by the
                                // filter rate. For example, 1000 at dRate 50 gives 20. A dRate of
                                // 0 throws DivideByZeroException, which the catch handles.
                                arrCurrentReferences[iCnt].mBATDBillCurrency = arrCurrentReferences[iCnt].mBATDBaseCurrency / m_objBillFilter.dRate;
                                arrCurrentReferences[iCnt].iMasterTypeId = m_iNewRefMasterTypeId;
                                arrCurrentReferences[iCnt].mBATDConversionRate = m_objBillFilter.dRate;
                                // Account, product and sign are copied from the first tag breakup,
                                // when the breakup has entries.
                                if (m_arrBreakupByTag.Length != 0)
                                {
                                    arrCurrentReferences[iCnt].iAccount = m_arrBreakupByTag[0].iAccount;
                                    arrCurrentReferences[iCnt].iProduct = m_arrBreakupByTag[0].iProduct;
                                    arrCurrentReferences[iCnt].NegetiveAmount = m_arrBreakupByTag[0].NegetiveAmount;
                                }
                                arrCurrentReferences[iCnt].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                arrCurrentReferences[iCnt].iBodyId = 0;
                                // The amount-to-adjust box decides who owns the total. When it
                                // reads 0, m_dAmount is built up here from each row's base amount;
                                // when it is not 0, m_dAmount is not changed by the rows.
                                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) == 0)
                                {
                                    m_dAmount += arrCurrentReferences[iCnt].mBATDBaseCurrency;
                                }
                                arrAdjustedBills.Add(arrCurrentReferences[iCnt]);

                            }
                        }
                    }
                    else if (m_objReferenceType == ReferenceType.AGAINSTBILLNOBREAKUP)
                    {
                        // Tag-wise mode: a single adjustment amount is spread over the rows of
                        // fgTagWiseBreakUp in grid order.
                        arrCurrentReferences = ((Object[])fgTagWiseBreakUp.DataSource).OfType<BillAdjustment>().ToArray();
                        decimal dAdjAmount = 0;
                        // dAdjAmount starts as the sum of both boxes and is used up row by row.
                        // For example, new reference 200 plus on account 100 gives 300 to spread.
                        dAdjAmount = Convert.ToDecimal(txtNewref.Text) + Convert.ToDecimal(txtOnAccount.Text);
                        for (int iCnt = 0; iCnt < arrCurrentReferences.Length; iCnt++)
                        {
                            // The rows are processed only when at least one new-reference or
                            // on-account value exists, either from the earlier adjustments or from
                            // the boxes.
                            if (lNewRef > 0 || Convert.ToDecimal(txtNewref.Text) > 0 ||
                                lOnAccount > 0 || Convert.ToDecimal(txtOnAccount.Text) > 0)
                            {
                                // A row whose own base amount is 0 is skipped, unless the
                                // amount-adjusted label shows a non-zero value.
                                if (arrCurrentReferences[iCnt].mBATDBaseCurrency != 0 || Convert.ToDecimal(txtblkAmountadjusted.Text) != 0)
                                {
                                    // The tag is chosen from the sign of m_dAmount and m_bInvType.
                                    // With a positive total and m_bInvType false the row takes
                                    // iARTag; changing either one of the two switches to iAPTag.
                                    // Because m_dAmount can change at the end of each row, later
                                    // rows may see a different sign.
                                    if (m_dAmount > 0)
                                    {
                                        if (!m_bInvType)
                                        {
                                            arrCurrentReferences[iCnt].iTag = arrCurrentReferences[iCnt].iARTag;
                                        }
                                        else
                                        {
                                            arrCurrentReferences[iCnt].iTag = arrCurrentReferences[iCnt].iAPTag;
                                        }
                                    }
                                    else
                                    {
                                        if (!m_bInvType)
                                        {
                                            arrCurrentReferences[iCnt].iTag = arrCurrentReferences[iCnt].iAPTag;
                                        }
                                        else
                                        {
                                            arrCurrentReferences[iCnt].iTag = arrCurrentReferences[iCnt].iARTag;
                                        }
                                    }
                                    // A chosen tag of 0 ends the whole confirmation. The user is
                                    // told, the caller sees DialogResult false, and no
                                    // m_arrAdjustedBills is stored.
                                    if (arrCurrentReferences[iCnt].iTag == 0)
                                    {
                                        FMessageBox.Show(m_strNewRefTagName + " " + GlobalPref.GetResourceValueResx("msgTagNotassignedinPreferencesforAccountReceivablesAccountPayables"), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                                        DialogResult = false;
                                        Close();
                                        return;
                                    }
                                    arrCurrentReferences[iCnt].iMasterTypeId = m_iNewRefMasterTypeId;
                                    arrCurrentReferences[iCnt].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                    // The adjusted-invoice amount is cleared, so the m_dAmount
                                    // update further down adds only the row's base amount.
                                    arrCurrentReferences[iCnt].mAAIDBaseCurrency = 0;
                                    // An empty m_arrBreakupByTag makes this index throw, which
                                    // ends in the catch below, so m_dAmount is restored and the
                                    // dialog stays open.
                                    arrCurrentReferences[iCnt].NegetiveAmount = m_arrBreakupByTag[0].NegetiveAmount;
                                    // With a fixed amount to adjust, each row takes the lesser of
                                    // its own amount and what is left. Example: 300 over rows of
                                    // 200 and 250 gives the first row 200 (100 left) and the
                                    // second 100 (0 left). Any later row that passes the filter is
                                    // set to 0.
                                    if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
                                    {
                                        if (dAdjAmount > arrCurrentReferences[iCnt].mBATDBaseCurrency)
                                        {
                                            arrCurrentReferences[iCnt].mBATDBaseCurrency = arrCurrentReferences[iCnt].mBATDBaseCurrency;
                                            arrCurrentReferences[iCnt].mBATDBillCurrency = arrCurrentReferences[iCnt].mBATDBaseCurrency / m_objBillFilter.dRate;
                                        }
                                        else
                                        {
                                            arrCurrentReferences[iCnt].mBATDBaseCurrency = dAdjAmount;
                                            arrCurrentReferences[iCnt].mBATDBillCurrency = dAdjAmount / m_objBillFilter.dRate;
                                        }
                                        dAdjAmount = dAdjAmount - arrCurrentReferences[iCnt].mBATDBaseCurrency;
                                    }
                                    else
                                    {
                                        // With no fixed amount, the first processed row takes the
                                        // whole dAdjAmount and every later row gets 0.
                                        arrCurrentReferences[iCnt].mBATDBaseCurrency = dAdjAmount;
                                        arrCurrentReferences[iCnt].mBATDBillCurrency = dAdjAmount / m_objBillFilter.dRate;
                                        dAdjAmount = 0;
                                    }

                                    // Local-currency amounts are filled in only when local
                                    // currency is in use and m_iFATagId is set. They equal the
                                    // bill amount times the rate in tbLocalConversionRateValue;
                                    // for example, 20 at 3.5 gives 70.
                                    if (bUseLocalCurrency && m_iFATagId > 0)
                                    {
                                        arrCurrentReferences[iCnt].iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                                        arrCurrentReferences[iCnt].mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                        arrCurrentReferences[iCnt].mBATDLocalCurrency = arrCurrentReferences[iCnt].mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                    }

                                    arrCurrentReferences[iCnt].mBATDConversionRate = m_objBillFilter.dRate;
                                    // A NEWREF earlier adjustment is used only when its tag,
                                    // account and product all match the row. Any NONE entry is
                                    // used with no matching. Both kinds overwrite each other as
                                    // the loop goes on, so the last match wins.
                                    if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length != 0)
                                    {
                                        for (int iAdjCntr = 0; iAdjCntr < m_arrAdjustedReferences.Length; iAdjCntr++)
                                        {
                                            if (m_arrAdjustedReferences[iAdjCntr].CurrentRow)
                                            {
                                                if (m_arrAdjustedReferences[iAdjCntr].iRefType == (int)enumRefType.NEWREF &&
                                                    m_arrAdjustedReferences[iAdjCntr].iTag == arrCurrentReferences[iCnt].iTag &&
                                                    m_arrAdjustedReferences[iAdjCntr].iAccount == arrCurrentReferences[iCnt].iAccount &&
                                                    m_arrAdjustedReferences[iAdjCntr].iProduct == arrCurrentReferences[iCnt].iProduct)
                                                {
                                                    arrCurrentReferences[iCnt].iRef = m_arrAdjustedReferences[iAdjCntr].iRef;
                                                    arrCurrentReferences[iCnt].iRefType = (int)enumRefType.NEWREF;

                                                }
                                                else if (m_arrAdjustedReferences[iAdjCntr].iRefType == (int)enumRefType.NONE)
                                                {
                                                    arrCurrentReferences[iCnt].iRef = m_arrAdjustedReferences[iAdjCntr].iRef;
                                                    arrCurrentReferences[iCnt].iRefType = (int)enumRefType.ONACCOUNT;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no earlier adjustments, the row gets reference 0,
                                        // and its type is chosen by the same rule as in
                                        // installment mode.
                                        if (lNewRef > 0 || Convert.ToDecimal(txtNewref.Text) > 0)
                                        {
                                            arrCurrentReferences[iCnt].iRef = 0;
                                            arrCurrentReferences[iCnt].iRefType = (int)enumRefType.NEWREF;
                                        }
                                        else
                                        {
                                            arrCurrentReferences[iCnt].iRef = 0;
                                            arrCurrentReferences[iCnt].iRefType = (int)enumRefType.ONACCOUNT;
                                        }
                                    }
                                    // mAAIDBaseCurrency was cleared above, so this adds the row's
                                    // base amount alone. For example, a total of 500 and a row of
                                    // 200 give 700.
                                    if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) == 0)
                                    {
                                        m_dAmount = m_dAmount + arrCurrentReferences[iCnt].mBATDBaseCurrency - arrCurrentReferences[iCnt].mAAIDBaseCurrency;
                                    }
                                    // The currency follows bMaintainInInvoiceCurrency: the bill's
                                    // own currency when it is true, and the base currency
                                    // otherwise.
                                    arrCurrentReferences[iCnt].iCurrencyId = bMaintainInInvoiceCurrency == true ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                                    arrAdjustedBills.Add(arrCurrentReferences[iCnt]);
                                }
                            }
                        }
                        // Earlier current-row references that now carry a zero base amount, are of
                        // type NEWREF or NONE, and have a reference number are added again with
                        // the against-reference master type.
                        if (m_arrAdjustedReferences != null)
                        {
                            for (int iCnt = 0; iCnt < m_arrAdjustedReferences.Length; iCnt++)
                            {
                                if (m_arrAdjustedReferences[iCnt].CurrentRow &&
                                    m_arrAdjustedReferences[iCnt].mBATDBaseCurrency == 0)
                                {
                                    if (m_arrAdjustedReferences[iCnt].iRefType == (int)enumRefType.NEWREF ||
                                        m_arrAdjustedReferences[iCnt].iRefType == (int)enumRefType.NONE)
                                    {
                                        if (m_arrAdjustedReferences[iCnt].iRef > 0)
                                        {
                                            m_arrAdjustedReferences[iCnt].iMasterTypeId = m_iAgainstRefMasterTypeId;
                                            // The entry stored in m_arrAdjustedReferences is
                                            // changed and then added, so its iMasterTypeId now
                                            // holds the against-reference value.
                                            arrAdjustedBills.Add(m_arrAdjustedReferences[iCnt]);
                                        }

                                    }
                                }

                            }
                        }
                    }
                    else if (m_objReferenceType == ReferenceType.AGAINSTBILLNORMAL)
                    {
                        // Normal mode: builds at most one new-reference entry and one on-account
                        // entry, taking the amounts straight from the two boxes.
                        if (lNewRef > 0 || Convert.ToDecimal(txtNewref.Text) > 0)
                        {

                            BillAdjustment objBTNewRef = new BillAdjustment();
                            objBTNewRef.sReference = "";
                            // The body id is copied from the first earlier adjustment when there
                            // is one. It is set to 0 only when the array is null; an empty array
                            // leaves the value that BillAdjustment starts with.
                            if (m_arrAdjustedReferences != null)
                            {
                                if (m_arrAdjustedReferences.Length != 0)
                                {
                                    objBTNewRef.iBodyId = m_arrAdjustedReferences[0].iBodyId;
                                }
                            }
                            else
                            {
                                objBTNewRef.iBodyId = 0;
                            }
                            objBTNewRef.iRefType = (int)enumRefType.NEWREF;
                            objBTNewRef.iRef = lNewRef;
                            objBTNewRef.iCode = m_objBillFilter.iCustomerId;
                            // dTotalAdjustmentBaseCurrency is still 0 here, so a box value of 500
                            // at dRate 50 gives 500 in base currency and 10 in bill currency.
                            objBTNewRef.mBATDBaseCurrency = Convert.ToDecimal(txtNewref.Text) - dTotalAdjustmentBaseCurrency;
                            objBTNewRef.mBATDBillCurrency = (Convert.ToDecimal(txtNewref.Text) - dTotalAdjustmentBaseCurrency) / m_objBillFilter.dRate;
                            objBTNewRef.mBATDConversionRate = m_objBillFilter.dRate;

                            // Local-currency amounts follow the same rule as in the tag-wise rows:
                            // bill amount times the local rate.
                            if (bUseLocalCurrency && m_iFATagId > 0)
                            {
                                objBTNewRef.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                                objBTNewRef.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                objBTNewRef.mBATDLocalCurrency = objBTNewRef.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                            }

                            objBTNewRef.iMasterTypeId = m_iNewRefMasterTypeId;
                            // Due date, tag, account, product and sign come from the first breakup
                            // row when there is one. Otherwise the tag, account and product come
                            // from BreakUpFilter[0], which must then hold at least one entry.
                            if (m_arrBreakupByTag.Length != 0)
                            {
                                objBTNewRef.dDueDate = m_arrBreakupByTag[0].dDueDate;
                                objBTNewRef.iTag = m_arrBreakupByTag[0].iTag;
                                objBTNewRef.iAccount = m_arrBreakupByTag[0].iAccount;
                                objBTNewRef.iProduct = m_arrBreakupByTag[0].iProduct;
                                objBTNewRef.sNarration = "";
                                objBTNewRef.NegetiveAmount = m_arrBreakupByTag[0].NegetiveAmount;
                            }
                            else
                            {
                                // The due date comes from the first earlier adjustment, when
                                // there is one.
                                if(m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length != 0)
                                {
                                    objBTNewRef.dDueDate = m_arrAdjustedReferences[0].dDueDate;
                                }
                                objBTNewRef.iTag = m_objBillFilter.BreakUpFilter[0].iTag;
                                objBTNewRef.iAccount = m_objBillFilter.BreakUpFilter[0].iAccount;
                                objBTNewRef.iProduct = m_objBillFilter.BreakUpFilter[0].iProduct;
                                // In this fallback the conversion rate set above is replaced with
                                // 0, while the amounts already worked out with dRate stay as they
                                // are.
                                objBTNewRef.mBATDConversionRate = 0;
                                objBTNewRef.sNarration = "";
                                objBTNewRef.NegetiveAmount = !m_bPositiveAmount;
                            }
                            objBTNewRef.MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                            objBTNewRef.iCurrencyId = bMaintainInInvoiceCurrency == true ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                            // The new-reference amount counts toward m_dAmount only when the
                            // amount-to-adjust box is 0, the same rule the grid modes use.
                            if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) == 0)
                            {
                                m_dAmount = m_dAmount + Convert.ToDecimal(txtNewref.Text) - dTotalAdjustmentBaseCurrency;
                            }
                            arrAdjustedBills.Add(objBTNewRef);


                        }

                        // The on-account entry is built only when an on-account reference exists
                        // or its box is above zero. It does not depend on whether a new-reference
                        // entry was made.
                        if (lOnAccount > 0 || Convert.ToDecimal(txtOnAccount.Text) > 0)
                        {

                            BillAdjustment objBTOnAccount = new BillAdjustment();
                            objBTOnAccount.sReference = "";
                            // Unlike the new-reference entry, the body id is always 0, and the
                            // type is NONE, not ONACCOUNT.
                            objBTOnAccount.iBodyId = 0;
                            objBTOnAccount.iRefType = (int)enumRefType.NONE;
                            objBTOnAccount.iRef = lOnAccount;
                            objBTOnAccount.iCode = m_objBillFilter.iCustomerId;
                            // Worked the same way as the new-reference amounts. For example, 100
                            // at dRate 50 gives 100 in base currency and 2 in bill currency.
                            objBTOnAccount.mBATDBaseCurrency = Convert.ToDecimal(txtOnAccount.Text) - dTotalAdjustmentBaseCurrency;
                            objBTOnAccount.mBATDBillCurrency = (Convert.ToDecimal(txtOnAccount.Text) - dTotalAdjustmentBaseCurrency) / m_objBillFilter.dRate;
                            objBTOnAccount.mBATDConversionRate = m_objBillFilter.dRate;
                            if (bUseLocalCurrency && m_iFATagId > 0)
                            {
                                objBTOnAccount.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                objBTOnAccount.mBATDLocalCurrency = objBTOnAccount.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                objBTOnAccount.iLocalCurrencyId = m_DefaultCurrency.CurrencyId;
                            }
                            // The on-account entry reads m_arrBreakupByTag[0] when the breakup has
                            // entries, and the first BreakUpFilter entry otherwise.
                            objBTOnAccount.iMasterTypeId = m_iNewRefMasterTypeId;
                            objBTOnAccount.sNarration = "";
                            if (m_arrBreakupByTag.Length != 0)
                            {
                                objBTOnAccount.dDueDate = m_arrBreakupByTag[0].dDueDate;
                                objBTOnAccount.iTag = m_arrBreakupByTag[0].iTag;
                                objBTOnAccount.iAccount = m_arrBreakupByTag[0].iAccount;
                                objBTOnAccount.iProduct = m_arrBreakupByTag[0].iProduct;
                                objBTOnAccount.NegetiveAmount = m_arrBreakupByTag[0].NegetiveAmount;
                            }
                            else
                            {
                                if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length != 0)
                                {
                                    objBTOnAccount.dDueDate = m_arrAdjustedReferences[0].dDueDate;
                                }
                                objBTOnAccount.iTag = m_objBillFilter.BreakUpFilter[0].iTag;
                                objBTOnAccount.iAccount = m_objBillFilter.BreakUpFilter[0].iAccount;
                                objBTOnAccount.iProduct = m_objBillFilter.BreakUpFilter[0].iProduct;
                                objBTOnAccount.NegetiveAmount = !m_bPositiveAmount;
                            }
                            objBTOnAccount.MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                            objBTOnAccount.iCurrencyId = bMaintainInInvoiceCurrency == true ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                            if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) == 0)
                            {
                                m_dAmount = m_dAmount + Convert.ToDecimal(txtOnAccount.Text) - dTotalAdjustmentBaseCurrency;
                            }
                            arrAdjustedBills.Add(objBTOnAccount);
                        }
                    }



                    // Pending bills are processed in every reference mode. This step runs only
                    // when the pending list and the adjustment grid's data source are both
                    // present.
                    if (m_arrPendingBills != null && ((Object[])fgAdjustment.DataSource) != null)
                    {
                        
                            arrCurrentReferences = ((Object[])fgAdjustment.DataSource).OfType<BillAdjustment>().ToArray();
                            for (int iCnt = 0; iCnt < arrCurrentReferences.Length; iCnt++)
                            {
                                // Only rows with a positive combined amount are kept. For example,
                                // 0 plus 0 skips the row, while 300 plus 0 keeps it.
                                if ((arrCurrentReferences[iCnt].mAAIDBaseCurrency + arrCurrentReferences[iCnt].mAAdIDBaseCurrency) > 0)
                                {
                                    // The second amount is added to the running total whichever
                                    // branch below is taken.
                                    dTotalAdjustmentBaseCurrency += arrCurrentReferences[iCnt].mAAdIDBaseCurrency;
                                    // When both amounts are positive, only this first branch runs,
                                    // so mAAdIDInvoiceCurrency is not worked out for that row.
                                    if (arrCurrentReferences[iCnt].mAAIDBaseCurrency > 0)
                                    {
                                        arrCurrentReferences[iCnt].iRefType = 2;
                                        arrCurrentReferences[iCnt].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                        // The invoice amount equals the base amount divided by the
                                        // bill's own rate, and the exchange difference equals the
                                        // change in rate times that amount. Example: 1000 at bill
                                        // rate 50 gives 20; with transaction rate 48 the
                                        // difference is (50 - 48) × 20 = 40. A bill rate of 0
                                        // throws DivideByZeroException, which the catch handles.
                                        arrCurrentReferences[iCnt].mAAIDInvoiceCurrency = Convert.ToDecimal(arrCurrentReferences[iCnt].mAAIDBaseCurrency) / arrCurrentReferences[iCnt].mBAIDConversionRate;
                                        arrCurrentReferences[iCnt].mExchangeDifference = (Convert.ToDecimal(arrCurrentReferences[iCnt].mBAIDConversionRate) - Convert.ToDecimal(arrCurrentReferences[iCnt].mBATDConversionRate)) * Convert.ToDecimal(arrCurrentReferences[iCnt].mAAIDInvoiceCurrency);

                                        // Local amounts use the bill's local rate, and the local
                                        // difference uses the gap between the bill's and the
                                        // transaction's local rates, times the invoice amount.
                                        if (bUseLocalCurrency && m_iFATagId > 0)
                                        {
                                            arrCurrentReferences[iCnt].mAAIDLocalCurrency = (Convert.ToDecimal(arrCurrentReferences[iCnt].mAAIDInvoiceCurrency) * arrCurrentReferences[iCnt].mBAIDLocalConversionRate);
                                            arrCurrentReferences[iCnt].mLocalExchangeDiff = (Convert.ToDecimal(arrCurrentReferences[iCnt].mBAIDLocalConversionRate) - Convert.ToDecimal(arrCurrentReferences[iCnt].mBATDLocalConversionRate)) * Convert.ToDecimal(arrCurrentReferences[iCnt].mAAIDInvoiceCurrency);

                                        }
                                    }
                                    else if (arrCurrentReferences[iCnt].mAAdIDBaseCurrency > 0)
                                    {
                                        // Rows with only the second amount get reference type 3
                                        // and the same rate arithmetic, worked on mAAdID values.
                                        arrCurrentReferences[iCnt].iRefType = 3;
                                        arrCurrentReferences[iCnt].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                        arrCurrentReferences[iCnt].mAAdIDInvoiceCurrency = Convert.ToDecimal(arrCurrentReferences[iCnt].mAAdIDBaseCurrency) / arrCurrentReferences[iCnt].mBAIDConversionRate;
                                        arrCurrentReferences[iCnt].mExchangeDifference = (Convert.ToDecimal(arrCurrentReferences[iCnt].mBAIDConversionRate) - Convert.ToDecimal(arrCurrentReferences[iCnt].mBATDConversionRate)) * Convert.ToDecimal(arrCurrentReferences[iCnt].mAAdIDInvoiceCurrency);
                                        if (bUseLocalCurrency && m_iFATagId > 0)
                                        {
                                            arrCurrentReferences[iCnt].mAAdIDLocalCurrency = (Convert.ToDecimal(arrCurrentReferences[iCnt].mAAdIDInvoiceCurrency) * arrCurrentReferences[iCnt].mBAIDLocalConversionRate);
                                            arrCurrentReferences[iCnt].mLocalExchangeDiff = (Convert.ToDecimal(arrCurrentReferences[iCnt].mBAIDLocalConversionRate) - Convert.ToDecimal(arrCurrentReferences[iCnt].mBATDLocalConversionRate)) * Convert.ToDecimal(arrCurrentReferences[iCnt].mAAdIDInvoiceCurrency);
                                        }

                                    }
                                    // Every adjusted bill gets the dialog's sign and, when there is
                                    // one, the due date of the first tag breakup.
                                    arrCurrentReferences[iCnt].NegetiveAmount = !m_bPositiveAmount;
                                    if (m_arrBreakupByTag.Length != 0)
                                    {
                                        arrCurrentReferences[iCnt].dDueDate = m_arrBreakupByTag[0].dDueDate;
                                    }
                                    arrAdjustedBills.Add(arrCurrentReferences[iCnt]);
                                    // Both amounts of the row count toward m_dAmount only when no
                                    // fixed amount to adjust was entered.
                                    if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) == 0)
                                    {
                                        m_dAmount = m_dAmount + arrCurrentReferences[iCnt].mAAIDBaseCurrency + arrCurrentReferences[iCnt].mAAdIDBaseCurrency;
                                    }
                                }
                            }
                        
                        
                    }
                    // The adjusted bills are stored in the order they were added: mode entries
                    // first, then the zero-amount earlier references (tag-wise mode only), then
                    // the pending bills.
                    m_arrAdjustedBills = arrAdjustedBills.ToArray();
                    // The base-currency total is turned into the caller's currency with the rate
                    // box. For example, 5000 at rate 50 gives 100; a rate of 0 throws
                    // DivideByZeroException and reaches the catch.
                    m_dAmount = m_dAmount / Convert.ToDecimal(tbConversionRateValue.Text);
                    // The caller sees true only on this path; every early exit or exception leaves
                    // DialogResult unset or false.
                    DialogResult = true;
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, dividing or indexing lands here. m_dAmount gets back
                // its starting value, the message is shown, and the dialog stays open for another
                // try.
                m_dAmount = dAmountAtStart;
                MessageBox.Show(ex.Message);
            }
   
        }

        /// <summary>
        /// Cancelling sets DialogResult to false and closes the window without touching m_dAmount
        /// or m_arrAdjustedBills.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
    #endregion


}
