/*
 * Turns the user's entries in the adjustment-by-bill popup into the array of bill-adjustment rows
 * in m_arrAdjustedBills, or cancels the popup. OK reads and signs the adjusted totals, fills blank
 * amount boxes with zero and stops if CheckAdjustments fails. It then builds new-reference and
 * on-account rows in one of three ways, chosen by m_objReferenceType: per installment, per
 * tag-wise breakup row, or as single header rows. Rows for adjusted pending bills and their
 * discounts come next, then the rows from GetRefType5Rows. Finally it clears the previous-adjusted
 * amounts, re-signs the totals and closes the popup with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Data;
using Focus.Common;
using Focus.Common.Constants;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;


namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FPopupWindow
    {
        #region Methods

        /// <summary>
        /// Builds the final adjustment rows in lstBillAdjustment2 in a fixed order: reference rows
        /// by m_objReferenceType, then pending-bill rows, each followed by its discount row when it
        /// has one, then the GetRefType5Rows rows. The result goes to m_arrAdjustedBills, and
        /// DialogResult is set to true only when every step succeeds.
        /// </summary>
        private void OK()
        {
            // Every failure inside is caught below and shown as a message, and the popup stays
            // open. This covers Convert.ToDecimal on non-numeric text, an empty m_arrBreakupByTag
            // that is indexed at [0], and a zero rate used as a divisor. Fields already changed by
            // then, such as boxes set to "0" or edited rows, keep their new values.
            try
            {
                m_dAmount = decimal.Zero;
                m_dBaseAmount = decimal.Zero;
                m_dAmount = Convert.ToDecimal(txtblkAmountadjustedTranCurr.Text);
                // The sign comes only from m_bPositiveAmount, not from the typed text. For
                // example, "150" or "-150" with m_bPositiveAmount false both give -150. These
                // signed values sit in the fields while CheckAdjustments runs, and they are
                // reloaded near the end of the method.
                m_dAmount = Math.Abs(m_dAmount) * (m_bPositiveAmount == false ? -1 : 1);
                m_dBaseAmount = Convert.ToDecimal(txtblkAmountadjusted.Text);
                m_dBaseAmount = Math.Abs(m_dBaseAmount) * (m_bPositiveAmount == false ? -1 : 1);

                // Blank amount boxes are written back as "0", so the later Convert.ToDecimal calls
                // on them can't fail on an empty string. The user also sees the zero in the box.
                if (txtNewref.Text == string.Empty)
                {
                    txtNewref.Text = "0";
                }
                if (txtNewrefTranCurr.Text == string.Empty)
                {
                    txtNewrefTranCurr.Text = "0";
                }
                if (txtOnAccount.Text == string.Empty)
                {
                    txtOnAccount.Text = "0";
                }
                if (txtOnAccountTranCurr.Text == string.Empty)
                {
                    txtOnAccountTranCurr.Text = "0";
                }
                // When the check fails, the method returns before any row is built. DialogResult
                // and m_arrAdjustedBills are left as they were, and the popup stays open.
                if (!CheckAdjustments())
                {
                    return;
                }

                BillAdjustment[] arrBillAdjustments = null;
                // Gathers every row of the result in the order the steps below add them; it is
                // copied to m_arrAdjustedBills at the end.
                List<BillAdjustment> lstBillAdjustment2 = new List<BillAdjustment>();

                // lRef and lRef1 hold the reference ids of the current new-reference row (type 0)
                // and the current on-account row (type 1). A value of 0 means no such existing
                // row, and it is tested together with the typed amounts to decide whether a
                // new-reference or on-account adjustment exists.
                long lRef = 0;
                long lRef1 = 0;

                int iBodyId = 0;

                // Only the header rows built below take this body id; installment rows are given 0
                // instead.
                iBodyId = m_objBillFilter.iBodyId;//use this for Multibody 0, other wise 1 for the body if MultiBody

                //db check rows
                if (m_arrAdjustedReferences != null)
                {
                    // Only rows flagged CurrentRow count. If several current rows share a type,
                    // the last one in the array wins, because each match overwrites lRef or lRef1.
                    for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                    {
                        if (m_arrAdjustedReferences[i].CurrentRow)
                        {
                            if (m_arrAdjustedReferences[i].iRefType == 0)
                            {
                                lRef = m_arrAdjustedReferences[i].iRef;
                            }
                            else if (m_arrAdjustedReferences[i].iRefType == 1)
                            {
                                lRef1 = m_arrAdjustedReferences[i].iRef;
                            }
                        }
                    }
                }

                // Installment rows are built only when a new-reference or on-account amount is
                // positive and the installment grid has a data source; otherwise this branch adds
                // nothing.
                if (m_objReferenceType == ReferenceType.ByInstallments)
                {
                    if ((Convert.ToDecimal(txtNewref.Text) > decimal.Zero || 
                        Convert.ToDecimal(txtOnAccount.Text) > decimal.Zero) && ((object[])fgInstallment.DataSource) != null)
                    {
                        BillAdjustment[] arrAdjustedNewRefRows = null;
                        if (m_arrAdjustedReferences != null)
                        {
                            // Keeps only the existing new-reference rows (type 0), so that
                            // installment i can take the reference of the i-th of them.
                            arrAdjustedNewRefRows = m_arrAdjustedReferences.Where(p =>
                                                   p.iRefType == 0).ToArray<BillAdjustment>();
                        }

                        // The rows edited below are the elements of m_arrInstallments itself, not
                        // copies of the array, so the edits also show through that field.
                        arrBillAdjustments = m_arrInstallments;
                        // Installments are matched to existing new-reference rows by position.
                        // With 3 installments and 2 such rows, installments 0 and 1 take those
                        // rows' iRef. Installment 2 gets iRef 0 with type 0 (new reference) if
                        // lRef is positive or a new-reference amount was typed, and otherwise type
                        // 1 (on account).
                        for (int i = 0; i < arrBillAdjustments.Length; i++)
                        {
                            if (arrAdjustedNewRefRows != null)
                            {
                                if (arrAdjustedNewRefRows.Length > i)
                                {
                                    if (arrAdjustedNewRefRows[i].iRefType == 0)
                                    {
                                        arrBillAdjustments[i].iRef = arrAdjustedNewRefRows[i].iRef;
                                        arrBillAdjustments[i].iRefType = 0;
                                    }
                                    else if (arrAdjustedNewRefRows[i].iRefType == 1)
                                    {
                                        arrBillAdjustments[i].iRef = arrAdjustedNewRefRows[i].iRef;
                                        arrBillAdjustments[i].iRefType = 2;
                                    }
                                }
                                //check if ref is new or on account
                                else if (lRef > 0 || Convert.ToDecimal(txtNewref.Text) > decimal.Zero)
                                {
                                    // No existing row is left at this position, so the installment
                                    // becomes a blank new reference (iRef 0, type 0).
                                    arrBillAdjustments[i].iRef = 0;
                                    arrBillAdjustments[i].iRefType = 0;
                                }
                                else
                                {
                                    // With neither an existing nor a typed new reference, the
                                    // installment is sent on account (type 1).
                                    arrBillAdjustments[i].iRef = 0;
                                    arrBillAdjustments[i].iRefType = 1;
                                }
                            }
                            else if (lRef > 0 || Convert.ToDecimal(txtNewref.Text) > decimal.Zero)
                            {
                                // This path runs when m_arrAdjustedReferences is null; it applies
                                // the same new-reference or on-account choice with iRef 0.
                                arrBillAdjustments[i].iRef = 0;
                                arrBillAdjustments[i].iRefType = 0;
                            }
                            else
                            {
                                arrBillAdjustments[i].iRef = 0;
                                arrBillAdjustments[i].iRefType = 1;
                            }

                            // Account and product always come from the first tag breakup entry, so
                            // this branch needs m_arrBreakupByTag to have at least one element.
                            arrBillAdjustments[i].iCode = m_objBillFilter.iCustomerId;
                            arrBillAdjustments[i].iMasterTypeId = m_iNewRefMasterTypeId;
                            arrBillAdjustments[i].iAccount = m_arrBreakupByTag[0].iAccount;
                            arrBillAdjustments[i].iProduct = m_arrBreakupByTag[0].iProduct;
                            arrBillAdjustments[i].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                            arrBillAdjustments[i].NegetiveAmount = !m_bPositiveAmount;
                            arrBillAdjustments[i].sNarration = m_sNarration;
                            arrBillAdjustments[i].iBodyId = 0;
                            // The currency follows the invoice currency when
                            // bMaintainInInvoiceCurrency is set, and the base currency otherwise;
                            // every branch below uses the same rule.
                            arrBillAdjustments[i].iCurrencyId = (bMaintainInInvoiceCurrency ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId);
                            
                            //db use local currency and item has FA tag mapped
                            if (bUseLocalCurrency && m_iFATagId > 0)
                            {
                                // The local currency id is set only when local currency is in use
                                // and m_iFATagId is positive.
                                arrBillAdjustments[i].iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                            }

                            lstBillAdjustment2.Add(arrBillAdjustments[i]);
                        }
                    }
                }
                else if (m_objReferenceType == ReferenceType.ByBreakUpTag)
                {
                    // Rows come from the tag-wise breakup grid. OfType drops any item in the data
                    // source that isn't a BillAdjustment.
                    arrBillAdjustments = ((object[])fgTagWiseBreakUp.DataSource).OfType<BillAdjustment>().ToArray<BillAdjustment>();

                    decimal iConsolidatedBalance;
                    iConsolidatedBalance = decimal.Zero;
                    // This is the remaining base-currency amount (new reference plus on account)
                    // that is handed out across the breakup rows in grid order, and each row
                    // reduces it.
                    iConsolidatedBalance = Convert.ToDecimal(txtNewref.Text) + Convert.ToDecimal(txtOnAccount.Text);

                    for (int i = 0; i < arrBillAdjustments.Length; i++)
                    {
                        //check whether new ref or On Account adjustment
                        if (lRef > 0 || Convert.ToDecimal(txtNewref.Text) > decimal.Zero ||
                             lRef1 > 0 || Convert.ToDecimal(txtOnAccount.Text) > decimal.Zero)
                        {
                            // A breakup row is used only when it has a base amount or the total
                            // adjusted amount is nonzero. Skipped rows are not added to the
                            // result.
                            if (arrBillAdjustments[i].mBATDBaseCurrency != decimal.Zero || Convert.ToDecimal(txtblkAmountadjusted.Text) != decimal.Zero)
                            {

                                // Each row's tag is resolved from its AR and AP tags. A result of
                                // 0 ends the whole method: an error is shown, the popup closes
                                // with DialogResult false, and the rows built so far are never
                                // stored.
                                arrBillAdjustments[i].iTag = GetARAPNewRefTagValue(arrBillAdjustments[i].iARTag, arrBillAdjustments[i].iAPTag);
                                if (arrBillAdjustments[i].iTag == 0)
                                {
                                    FMessageBox.Show(m_strNewRefTagName + " " + GlobalPref.GetResourceValueResx("msgTagNotassignedinPreferencesforAccountReceivablesAccountPayables"),
                                                     this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                                    DialogResult = false;
                                    this.Close();
                                    return;
                                }

                                arrBillAdjustments[i].iMasterTypeId = m_iNewRefMasterTypeId;
                                arrBillAdjustments[i].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                //we are setting AAIDBase = 0 Here in Line because , while adjusting against new Ref in India Variation we had filled AAIDBaseCurrency
                                arrBillAdjustments[i].mAAIDBaseCurrency = 0;
                                arrBillAdjustments[i].NegetiveAmount = !m_bPositiveAmount;

                                // A nonzero amount-to-adjust in base currency turns on the capped
                                // allocation with rounding. A zero amount means the next row
                                // simply takes whatever balance is left.
                                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
                                {
                                    decimal rounding_amt = decimal.Zero;
                                    if (Convert.ToDecimal(txtblkAmountadjusted.Text) != Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text))
                                    {
                                        // Any difference between the amount to adjust and the
                                        // amount adjusted goes only to the last breakup row. For
                                        // example, 100.01 to adjust and 100.00 adjusted gives
                                        // rounding_amt 0.01 on that row.
                                        if (i == arrBillAdjustments.Length - 1)
                                        {
                                            rounding_amt = Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(txtblkAmountadjusted.Text);
                                        } 
                                    }

                                    //the rounding amount should be added to only if remaining (consolidated) adjustable amount is greater than Adjustable amount against breakup (i.e. agaisnt a stock item)
                                    if (iConsolidatedBalance < arrBillAdjustments[i].mBATDBaseCurrency)
                                    {
                                        // A row is cut down to what is left. With a balance of 100
                                        // and rows of 60 and 70, the first row stays 60 and leaves
                                        // 40. The second row, 70, is cut to 40, or 40.01 with the
                                        // rounding above. The bill-currency amount is the base
                                        // amount divided by the filter rate.
                                        arrBillAdjustments[i].mBATDBaseCurrency = iConsolidatedBalance + rounding_amt;
                                        arrBillAdjustments[i].mBATDBillCurrency = (iConsolidatedBalance + rounding_amt) / m_objBillFilter.dRate;
                                    }

                                    // The rounding is added to the balance even when the row was
                                    // not cut. In the example, 40 + 0.01 - 40.01 leaves 0.
                                    iConsolidatedBalance = iConsolidatedBalance + rounding_amt - arrBillAdjustments[i].mBATDBaseCurrency;
                                }
                                else
                                {
                                    // Without an amount to adjust, the first row that gets here
                                    // takes the whole remaining balance, and every later row gets
                                    // 0.
                                    arrBillAdjustments[i].mBATDBaseCurrency = iConsolidatedBalance;
                                    arrBillAdjustments[i].mBATDBillCurrency = (iConsolidatedBalance) / m_objBillFilter.dRate;

                                    iConsolidatedBalance = decimal.Zero;
                                }

                                //db use local currency and item has FA tag mapped
                                if (bUseLocalCurrency && m_iFATagId > 0)
                                {
                                    arrBillAdjustments[i].iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                    // The local amount is the row's bill-currency amount times the
                                    // local conversion rate typed in the popup.
                                    arrBillAdjustments[i].mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                    arrBillAdjustments[i].mBATDLocalCurrency = (arrBillAdjustments[i].mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text));
                                }


                                if (bMaintainInInvoiceCurrency)
                                {
                                    // mNativeCurrency holds the amount in whichever currency the
                                    // row is kept in: bill currency when it is kept in invoice
                                    // currency, base currency otherwise.
                                    arrBillAdjustments[i].mNativeCurrency = arrBillAdjustments[i].mBATDBillCurrency;
                                }
                                else
                                {
                                    arrBillAdjustments[i].mNativeCurrency = arrBillAdjustments[i].mBATDBaseCurrency;
                                }
                                // The stored conversion rate is the filter rate for
                                // invoice-currency rows and 1 for base-currency rows.
                                arrBillAdjustments[i].mBATDConversionRate = (bMaintainInInvoiceCurrency ? m_objBillFilter.dRate : 1);

                                // These flags record whether an existing reference was found for
                                // this row. If none was found, the fallback below marks the row as
                                // a blank new reference or on account.
                                bool bRefFound = false;
                                bool bOnAccountFound = false;

                                if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length != 0)
                                {
                                    // Each current row is checked in turn, and a later match
                                    // overwrites an earlier one. A new-reference row matches only
                                    // on the same tag, and any on-account row matches.
                                    for (int k = 0; k < m_arrAdjustedReferences.Length; k++)
                                    {
                                        if (m_arrAdjustedReferences[k].CurrentRow)
                                        {
                                            if (m_arrAdjustedReferences[k].iRefType == 0 && m_arrAdjustedReferences[k].iTag == arrBillAdjustments[i].iTag)
                                            {
                                                arrBillAdjustments[i].iRef = m_arrAdjustedReferences[k].iRef;
                                                arrBillAdjustments[i].iRefType = 0;
                                                bRefFound = true;
                                            }
                                            else if (m_arrAdjustedReferences[k].iRefType == 1)
                                            {
                                                arrBillAdjustments[i].iRef = m_arrAdjustedReferences[k].iRef;
                                                arrBillAdjustments[i].iRefType = 1;
                                                bOnAccountFound = true;
                                            }
                                            else
                                            {
                                                // A new-reference row on a different tag is still
                                                // used when it is the only type-0 row in the whole
                                                // array. The count includes rows that are not
                                                // current.
                                                int iCountNewRef = 0;
                                                for (int l = 0; l < m_arrAdjustedReferences.Length; l++)
                                                {
                                                    if (m_arrAdjustedReferences[l].iRefType == 0)
                                                    {
                                                        iCountNewRef++;
                                                    }
                                                }
                                                if (m_arrAdjustedReferences[k].iRefType == 0 && iCountNewRef == 1)
                                                {
                                                    arrBillAdjustments[i].iRef = m_arrAdjustedReferences[k].iRef;
                                                    arrBillAdjustments[i].iRefType = 0;
                                                    bRefFound = true;
                                                }
                                            }
                                        }
                                    }
                                }

                                //set ref to blank is ref is new or onaccount
                                if ((lRef > 0 || Convert.ToDecimal(txtNewref.Text) > decimal.Zero) && !bRefFound)
                                {
                                    // With a new reference wanted and none matched, the row
                                    // becomes a blank new reference.
                                    arrBillAdjustments[i].iRef = 0;
                                    arrBillAdjustments[i].iRefType = 0;
                                }
                                else if (lRef1 > 0 || Convert.ToDecimal(txtOnAccount.Text) > decimal.Zero)
                                {
                                    // This is reached when no new reference applies or one was
                                    // already matched. If an on-account amount exists and no
                                    // on-account row matched, the row is set to a blank on-account
                                    // reference, even over a matched new reference.
                                    if (!bOnAccountFound)
                                    {
                                        arrBillAdjustments[i].iRef = 0;
                                        arrBillAdjustments[i].iRefType = 1;
                                    }
                                }
                                arrBillAdjustments[i].iCurrencyId = (bMaintainInInvoiceCurrency ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId);
                                arrBillAdjustments[i].sNarration = m_sNarration;
                                lstBillAdjustment2.Add(arrBillAdjustments[i]);
                            }
                        }
                    }

                    //when header(invoice) it has against reference update to 5 without clearing on account after adding row at last
                    if (m_arrAdjustedReferences != null)
                    {
                        // Existing current references of type 0 or 1 that still have an id but
                        // carry no base amount are switched to the against-reference master type.
                        for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                        {
                            if (m_arrAdjustedReferences[i].CurrentRow && m_arrAdjustedReferences[i].mBATDBaseCurrency == 0)
                            {
                                if (m_arrAdjustedReferences[i].iRefType == 0 || m_arrAdjustedReferences[i].iRefType == 1)
                                {
                                    if (m_arrAdjustedReferences[i].iRef > 0)
                                    {
                                        m_arrAdjustedReferences[i].iMasterTypeId = m_iAgainstRefMasterTypeId;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (m_objReferenceType == ReferenceType.ByHeader)
                {
                    //in case of New ref
                    if (lRef > 0 || Convert.ToDecimal(txtNewref.Text) > decimal.Zero)
                    {
                        // In header mode at most one new-reference row and one on-account row are
                        // built, each for the whole amount. The reference id comes from lRef or
                        // lRef1, and 0 marks a new one.
                        BillAdjustment objBillAdjustmentNewRef = new BillAdjustment();
                        objBillAdjustmentNewRef.sReference = "";
                        objBillAdjustmentNewRef.iBodyId = iBodyId;//use this for Multibody 0, other wise 1 for the body if MultiBody
                        objBillAdjustmentNewRef.iRefType = 0;
                        objBillAdjustmentNewRef.iRef = lRef;
                        objBillAdjustmentNewRef.iCode = m_objBillFilter.iCustomerId;
                        objBillAdjustmentNewRef.mBATDConversionRate = (bMaintainInInvoiceCurrency ? m_objBillFilter.dRate : 1);

                        if (bMaintainInInvoiceCurrency)
                        {
                            // When the typed new-reference amount in transaction currency equals
                            // the whole amount to adjust, the base amount is taken from the amount
                            // to adjust in base currency rather than converted.
                            if (Convert.ToDecimal(txtNewrefTranCurr.Text) == Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text))
                            {
                                objBillAdjustmentNewRef.mBATDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text)));
                                objBillAdjustmentNewRef.mBATDBillCurrency = Convert.ToDecimal(txtNewrefTranCurr.Text);
                            }
                            else
                            {
                                decimal dTotalNewRefOnAccount;
                                dTotalNewRefOnAccount = decimal.Zero;
                                // Adds up the base amounts already adjusted against pending bills
                                // and advances, so that the new reference gets only what is left.
                                if (m_lstPendingBills != null && m_lstPendingBills.Count > 0)
                                {
                                    for (int j = 0; j < m_lstPendingBills.Count; j++)
                                    {
                                        dTotalNewRefOnAccount += m_lstPendingBills[j].mAAIDBaseCurrency; 
                                        dTotalNewRefOnAccount += m_lstPendingBills[j].mAAdIDBaseCurrency;
                                    }
                                }

                                if (Convert.ToDecimal(txtNewref.Text) > decimal.Zero)
                                {
                                    // For example, 1000 to adjust with 700 already adjusted
                                    // against bills gives a new-reference base of 300. If the
                                    // difference comes out exactly 0, the typed new-reference
                                    // amount is used instead.
                                    dTotalNewRefOnAccount = Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - dTotalNewRefOnAccount;
                                    if (dTotalNewRefOnAccount == decimal.Zero)
                                    {
                                        dTotalNewRefOnAccount = Convert.ToDecimal(txtNewref.Text);
                                    }
                                }
                                else
                                {
                                    //if header rounding take place and only on account is there, then 
                                    //on account could be rounded off and Math.AbS(1-0.00001)=0 hence it was to reset on account to 0
                                    dTotalNewRefOnAccount = decimal.Zero;
                                }
                                // This overload is called with just the value, while the calls
                                // elsewhere also pass a currency's round-off, rounding type and
                                // number of decimals.
                                objBillAdjustmentNewRef.mBATDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dTotalNewRefOnAccount));
                                objBillAdjustmentNewRef.mBATDBillCurrency = Convert.ToDecimal(txtNewrefTranCurr.Text);
                            }
                            objBillAdjustmentNewRef.mNativeCurrency = objBillAdjustmentNewRef.mBATDBillCurrency;
                        }
                        else
                        {
                            // In base currency the conversion rate is 1, so the bill amount is the
                            // typed base amount rounded to the transaction currency's settings.
                            objBillAdjustmentNewRef.mBATDBaseCurrency = Convert.ToDecimal(txtNewref.Text);
                            objBillAdjustmentNewRef.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtNewref.Text) / objBillAdjustmentNewRef.mBATDConversionRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                            objBillAdjustmentNewRef.mNativeCurrency = objBillAdjustmentNewRef.mBATDBaseCurrency;
                        }

                        // Both branches end with the bill amount rounded again to the transaction
                        // currency's settings.
                        objBillAdjustmentNewRef.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustmentNewRef.mBATDBillCurrency, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                        //db use local currency and item has FA tag mapped
                        if (bUseLocalCurrency && m_iFATagId > 0)
                        {
                            objBillAdjustmentNewRef.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                            objBillAdjustmentNewRef.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                            // The local amount is the rounded bill amount times the typed local
                            // rate, rounded to the local currency's own settings.
                            objBillAdjustmentNewRef.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustmentNewRef.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text), m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                        }
                        objBillAdjustmentNewRef.iMasterTypeId = m_iNewRefMasterTypeId;
                        // Tag, account and product come from the first tag breakup entry. If there
                        // is none, they come from the filter's first BreakUpFilter entry, and the
                        // due date then comes from the first adjusted reference, when one exists.
                        if (m_arrBreakupByTag.Length != 0)
                        {
                            objBillAdjustmentNewRef.dDueDate = m_arrBreakupByTag[0].dDueDate;
                            objBillAdjustmentNewRef.iTag = m_arrBreakupByTag[0].iTag;
                            objBillAdjustmentNewRef.iAccount = m_arrBreakupByTag[0].iAccount;
                            objBillAdjustmentNewRef.iProduct = m_arrBreakupByTag[0].iProduct;
                            objBillAdjustmentNewRef.sNarration = m_sNarration;
                            objBillAdjustmentNewRef.NegetiveAmount = !m_bPositiveAmount;
                        }
                        else
                        {
                            if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length != 0)
                            {
                                objBillAdjustmentNewRef.dDueDate = m_arrAdjustedReferences[0].dDueDate;
                            }
                            objBillAdjustmentNewRef.iTag = m_objBillFilter.BreakUpFilter[0].iTag;
                            objBillAdjustmentNewRef.iAccount = m_objBillFilter.BreakUpFilter[0].iAccount;
                            objBillAdjustmentNewRef.iProduct = m_objBillFilter.BreakUpFilter[0].iProduct;
                            //Conv rate here
                            objBillAdjustmentNewRef.mBATDConversionRate = 0;
                            objBillAdjustmentNewRef.sNarration = m_sNarration;
                            objBillAdjustmentNewRef.NegetiveAmount = !m_bPositiveAmount;
                        }
                        objBillAdjustmentNewRef.MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                        objBillAdjustmentNewRef.iCurrencyId = (bMaintainInInvoiceCurrency ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId);
                        if (m_arrBreakupByTag.Length != 0)
                        {
                            // The amount for applying payment terms is copied only when a breakup
                            // entry exists. Its transaction-currency value is the invoice-currency
                            // figure only for rows kept in invoice currency.
                            objBillAdjustmentNewRef.mApplyPTOnAmt = m_arrBreakupByTag[0].mApplyPTOnAmt;
                            objBillAdjustmentNewRef.mApplyPTOnAmtTC = (bMaintainInInvoiceCurrency ? m_arrBreakupByTag[0].mApplyPTOnAmtTC : m_arrBreakupByTag[0].mApplyPTOnAmt);
                        }
                        lstBillAdjustment2.Add(objBillAdjustmentNewRef);
                    }

                    //in case of OnAccount
                    if (lRef1 > 0 || Convert.ToDecimal(txtOnAccount.Text) > decimal.Zero)
                    {
                        // The on-account row mirrors the new-reference row but uses type 1, lRef1
                        // and the on-account boxes. It uses the same new-reference master type.
                        BillAdjustment objBillAdjustmentOnAccount = new BillAdjustment();
                        objBillAdjustmentOnAccount.sReference = "";
                        objBillAdjustmentOnAccount.iBodyId = iBodyId;//use this for Multibody 0, other wise 1 for the body if MultiBody
                        objBillAdjustmentOnAccount.iRefType = 1;
                        objBillAdjustmentOnAccount.iRef = lRef1;
                        objBillAdjustmentOnAccount.iCode = m_objBillFilter.iCustomerId;
                        objBillAdjustmentOnAccount.mBATDConversionRate = (bMaintainInInvoiceCurrency ? m_objBillFilter.dRate : 1);

                        if (bMaintainInInvoiceCurrency)
                        {
                            // In invoice currency the base amount is the transaction-currency
                            // amount times the filter rate, rounded. For example, 50 at a rate of
                            // 3.5 gives 175.
                            objBillAdjustmentOnAccount.mBATDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtOnAccountTranCurr.Text) * objBillAdjustmentOnAccount.mBATDConversionRate));
                            objBillAdjustmentOnAccount.mBATDBillCurrency = Convert.ToDecimal(txtOnAccountTranCurr.Text);
                            objBillAdjustmentOnAccount.mNativeCurrency = objBillAdjustmentOnAccount.mBATDBillCurrency;
                        }
                        else
                        {
                            objBillAdjustmentOnAccount.mBATDBaseCurrency = Convert.ToDecimal(txtOnAccount.Text);
                            objBillAdjustmentOnAccount.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtOnAccount.Text) / objBillAdjustmentOnAccount.mBATDConversionRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                            objBillAdjustmentOnAccount.mNativeCurrency = objBillAdjustmentOnAccount.mBATDBaseCurrency;
                        }
                        //db use local currency and item has FA tag mapped
                        if (bUseLocalCurrency && m_iFATagId > 0)
                        {
                            objBillAdjustmentOnAccount.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                            objBillAdjustmentOnAccount.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustmentOnAccount.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text), m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                            objBillAdjustmentOnAccount.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                        }
                        // Unlike the new-reference row, this one reads the first breakup entry
                        // without checking the length, so it needs at least one entry.
                        objBillAdjustmentOnAccount.dDueDate = m_arrBreakupByTag[0].dDueDate;
                        objBillAdjustmentOnAccount.iMasterTypeId = m_iNewRefMasterTypeId;
                        objBillAdjustmentOnAccount.iTag = m_arrBreakupByTag[0].iTag;
                        objBillAdjustmentOnAccount.iAccount = m_arrBreakupByTag[0].iAccount;
                        objBillAdjustmentOnAccount.iProduct = m_arrBreakupByTag[0].iProduct;
                        objBillAdjustmentOnAccount.sNarration = m_sNarration;
                        objBillAdjustmentOnAccount.NegetiveAmount = !m_bPositiveAmount;
                        objBillAdjustmentOnAccount.MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                        objBillAdjustmentOnAccount.iCurrencyId = bMaintainInInvoiceCurrency ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                        lstBillAdjustment2.Add(objBillAdjustmentOnAccount);
                    }
                }
                //here we will add exchange difference journal for Rows with Flag = AdjustmentFlag.AdjustAgainstBill"
                if (m_lstPendingBills != null && ((object[])fgAdjustment.DataSource) != null)
                {
                    // Pending bills are added only when their grid has a data source. The array
                    // holds the same objects as m_lstPendingBills, so the edits below change those
                    // bills too.
                    arrBillAdjustments = m_lstPendingBills.ToArray();

                    for (int iLoop = 0; iLoop < arrBillAdjustments.Length; iLoop++)
                    {
                        // A bill is included only when its combined bill and advance adjustment is
                        // positive. The branch below then labels it as adjusted against a bill
                        // when that part is positive, and against an advance otherwise.
                        if (arrBillAdjustments[iLoop].mAAIDBaseCurrency + arrBillAdjustments[iLoop].mAAdIDBaseCurrency > 0)
                        {
                            if (arrBillAdjustments[iLoop].mAAIDBaseCurrency > 0)
                            {
                                arrBillAdjustments[iLoop].iRefType = (int)AdjustmentFlag.AdjustAgainstBill;
                                //db set this 
                                arrBillAdjustments[iLoop].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                arrBillAdjustments[iLoop].dDueDate = m_arrBreakupByTag[0].dDueDate;
                            }
                            else if (arrBillAdjustments[iLoop].mAAdIDBaseCurrency > 0)
                            {
                                arrBillAdjustments[iLoop].iRefType = (int)AdjustmentFlag.AdjustAgainstAdvance;
                                //db set this 
                                arrBillAdjustments[iLoop].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                            }
                            arrBillAdjustments[iLoop].NegetiveAmount = !m_bPositiveAmount;
                            //db on 4-sep for multicurrency (while adding invoice)
                            arrBillAdjustments[iLoop].iCurrencyId = (bMaintainInInvoiceCurrency ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId);
                            lstBillAdjustment2.Add(arrBillAdjustments[iLoop]);

                            // The copy becomes a separate discount row, added right after its bill
                            // only when the bill has a nonzero discount. The original row keeps
                            // its own amounts.
                            BillAdjustment objBillAdjustment = new BillAdjustment(arrBillAdjustments[iLoop]);
                            //Negatives and Inflow or Outflow depends on sign of dAmount which is already taken care of
                            if (arrBillAdjustments[iLoop].mAAIDBaseCurrency > 0 && objBillAdjustment.dDiscountAmount != 0)
                            {
                                // The discount row keeps the bill's rates. Its adjusted amounts
                                // are replaced by the discount, and its exchange difference is
                                // cleared.
                                objBillAdjustment.mBAIDConversionRate = objBillAdjustment.mBATDConversionRate;
                                objBillAdjustment.mBAIDLocalConversionRate = objBillAdjustment.mBATDLocalConversionRate;
                                objBillAdjustment.mAAIDBaseCurrency = objBillAdjustment.dDiscountAmount;
                                objBillAdjustment.mAAIDInvoiceCurrency = objBillAdjustment.dDiscountAmountTC;
                                // The native amount is the discount divided by the filter rate,
                                // rounded to the transaction currency. For example, 20 at a rate
                                // of 4 gives 5.
                                objBillAdjustment.mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objBillAdjustment.mAAIDBaseCurrency) / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                objBillAdjustment.mExchangeDifference = 0;
                                objBillAdjustment.dDueDate = m_arrBreakupByTag[0].dDueDate;
                                // The discount is cleared on the copy, so the discount row does
                                // not carry the discount a second time.
                                objBillAdjustment.dDiscountAmount = 0;
                                if (bUseLocalCurrency && m_iFATagId > 0)
                                {
                                    objBillAdjustment.mAAIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objBillAdjustment.mAAIDInvoiceCurrency) * objBillAdjustment.mBATDLocalConversionRate, arrBillAdjustments[iLoop].dLocalGeneralRoundOff, (RoundingType)arrBillAdjustments[iLoop].iLocalRoundingType, arrBillAdjustments[iLoop].iLocalNoOfDecimals));
                                    objBillAdjustment.mLocalExchangeDiff = 0;
                                }
                                else
                                {
                                    objBillAdjustment.mAAIDLocalCurrency = 0;
                                    objBillAdjustment.mLocalExchangeDiff = 0;
                                }

                                // Each discount row is flagged SaveAndAdjust, while the bill rows
                                // above keep the flag they came with.
                                objBillAdjustment.iFlag = AdjustmentFlag.SaveAndAdjust;
                                objBillAdjustment.iCurrencyId = bMaintainInInvoiceCurrency ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                                lstBillAdjustment2.Add(objBillAdjustment);
                            }
                            else if (arrBillAdjustments[iLoop].mAAdIDBaseCurrency > 0 && objBillAdjustment.dDiscountAmount != 0)
                            {
                                objBillAdjustment.MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                objBillAdjustment.mBAIDConversionRate = objBillAdjustment.mBATDConversionRate;
                                objBillAdjustment.mBAIDLocalConversionRate = objBillAdjustment.mBATDLocalConversionRate;
                                // For advances the invoice-currency discount is not taken from a
                                // stored field. It is the base discount divided by the row's own
                                // conversion rate, rounded with that bill's own rounding settings.
                                objBillAdjustment.mAAdIDBaseCurrency = objBillAdjustment.dDiscountAmount;
                                objBillAdjustment.mAAdIDInvoiceCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objBillAdjustment.mAAdIDBaseCurrency) / objBillAdjustment.mBATDConversionRate, arrBillAdjustments[iLoop].dGeneralRoundOff, (RoundingType)arrBillAdjustments[iLoop].iRoundingType, arrBillAdjustments[iLoop].iNoOfDecimals));
                                objBillAdjustment.mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objBillAdjustment.mAAdIDBaseCurrency) / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                objBillAdjustment.mExchangeDifference = 0;
                                if (bUseLocalCurrency && m_iFATagId > 0)
                                {
                                    // Local amounts use the bill's local rounding settings, not
                                    // those of m_LocalCurrency.
                                    objBillAdjustment.mAAdIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objBillAdjustment.mAAdIDInvoiceCurrency) * objBillAdjustment.mBATDLocalConversionRate, arrBillAdjustments[iLoop].dLocalGeneralRoundOff, (RoundingType)arrBillAdjustments[iLoop].iLocalRoundingType, arrBillAdjustments[iLoop].iLocalNoOfDecimals));
                                    objBillAdjustment.mLocalExchangeDiff = 0;
                                }
                                objBillAdjustment.dDiscountAmount = 0;
                                objBillAdjustment.dDiscountAmountTC = 0;
                                objBillAdjustment.iFlag = AdjustmentFlag.SaveAndAdjust;
                                objBillAdjustment.iCurrencyId = bMaintainInInvoiceCurrency ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                                lstBillAdjustment2.Add(objBillAdjustment);
                            }
                        }
                    }
                }

                // The totals are reloaded from the boxes, keeping their typed sign. They are
                // signed again below only when breakup entries exist.
                m_dAmount = Convert.ToDecimal(txtblkAmountadjustedTranCurr.Text);
                m_dBaseAmount = Convert.ToDecimal(txtblkAmountadjusted.Text);

                // The GetRefType5Rows rows are appended after all other rows.
                lstBillAdjustment2.AddRange(GetRefType5Rows());

                // m_arrAdjustedBills is assigned only here, so a failure or early return earlier
                // in the method leaves its previous value in place.
                m_arrAdjustedBills = lstBillAdjustment2.ToArray();

                //restore back to upper level
                for (int i = 0; i < m_arrAdjustedBills.Length; i++)
                {
                    // Every result row and every pending bill has its previous-adjusted amounts
                    // cleared. The pending bills in the result are the same objects, so they are
                    // cleared twice.
                    m_arrAdjustedBills[i].dPreviousAdjustedAmount = 0;
                    m_arrAdjustedBills[i].dPreviousAdjustedAmountTC = 0;
                }

                if (m_lstPendingBills != null)
                {
                    for (int i = 0; i < m_lstPendingBills.Count; i++)
                    {
                        m_lstPendingBills[i].dPreviousAdjustedAmount = 0;
                        m_lstPendingBills[i].dPreviousAdjustedAmountTC = 0;
                    }
                }

                if (m_arrBreakupByTag != null && m_arrBreakupByTag.Length != 0)
                {
                    // As at the start, the sign follows m_bPositiveAmount. With no breakup
                    // entries, the totals keep the sign typed in the boxes.
                    m_dAmount = Math.Abs(m_dAmount) * (m_bPositiveAmount == false ? -1 : 1);
                    m_dBaseAmount = Math.Abs(m_dBaseAmount) * (m_bPositiveAmount == false ? -1 : 1);
                }
                // This is the only place the popup closes with DialogResult true.
                DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                // Only the exception text is shown; the dialog result is not set.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Rounds the value by the given round-off and rounding type
        /// </summary>
        /// <param name="dValue"></param>
        /// <returns></returns>
        public string GetDecimalStringValueWithNoOfDecimal(double dValue, double dGeneralRoundOff, byte bRoundingType)
        {
            // Takes a double and a round-off, rounds through FConvert.RoundOff with the given
            // rounding type, and returns the result as text in the current culture's number
            // format.
            return FConvert.RoundOff(dValue, dGeneralRoundOff, (RoundingType)bRoundingType).ToString();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling closes with DialogResult false and does not touch m_arrAdjustedBills or
            // the amount fields.
            DialogResult = false;
            this.Close();
        }

        #endregion

    }
}
