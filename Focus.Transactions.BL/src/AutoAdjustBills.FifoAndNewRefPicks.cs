/*
 * Settles a party amount against its pending bills in FIFO order and sends whatever is left to a
 * new reference or on-account amount, working in base or transaction currency. AdjustFIFO spreads
 * each tag's amount over m_arrPendingBills, fills in the adjusted amounts and exchange differences
 * per bill, and calls PickNewRef when nothing was pending or an amount remains. PickNewRef splits
 * the remainder between m_dNewRefAmount and m_dOnAccountAmount and hands them on through
 * AssignAdjustmentValues. GetAdjustedAmountAgainstNewRef records what other vouchers already
 * adjusted against the selected new references, CheckAdjustments verifies that the parts add up,
 * and the two tag helpers choose the AR or AP tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Transactions.DataStructs;
using Focus.CoreMasters.BL;
using Focus.Masters.BL;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;

namespace Focus.Transactions.BL
{
    public partial class AutoAdjustBills
    {
        #region Methods

        // Adjust the pending bills in FIFO basis
        private void AdjustFIFO()
        {
            try
            {
                //If existing Adjustments are empty then the whole amount has to be adjusted with new reference
                if (m_arrPendingBills == null || m_arrPendingBills.Length == 0)
                {
                    PickNewRef(CallingType.AddingAmount);
                    return;
                }

                // The new reference amount is cleared first so that only the remainder found by
                // this pass (through PickNewRef) can set it again.
                m_dNewRefAmount = 0;
                decimal dBillAmount = 0;
                int iTag = 0;
                // Each tag bucket is matched only against pending bills with the same iTag, and
                // every bucket restarts the FIFO walk at the first pending bill.
                for (int i = 0; i < m_arrBreakupByTag.Length; i++)
                {
                    iTag = m_arrBreakupByTag[i].iTag;
                    // The absolute value is taken so the same comparisons work for both debit and
                    // credit amounts; the sign comes back in later through m_bPositiveAmount.
                    dBillAmount = Math.Abs(m_arrBreakupByTag[i].mBATDBaseCurrency);

                    for (int j = 0; j < m_arrPendingBills.Length; j++)
                    {
                        // Once the tag's amount is used up, the walk stops, so bills further down
                        // the list keep whatever adjustment values they already had.
                        if (dBillAmount == 0)
                            break;

                        if (iTag == m_arrPendingBills[j].iTag)
                        {
                            // If Remaining Balance in Invoice Currency >= bill balance then adjust the bill balance in FIFO 
                            if (dBillAmount >= m_arrPendingBills[j].mBAIDInvoiceCurrency)
                            {
                                // Bill Balance should be in the Bill Currency as it is the FIFO Adjustment that we are doing
                                m_arrPendingBills[j].mAAIDBaseCurrency = m_arrPendingBills[j].mBAIDInvoiceCurrency;
                                // For example, a balance of 600 with conversion rate 2 gives 300
                                // in the invoice field, and a local rate of 1.5 then gives 450 in
                                // the local field.
                                m_arrPendingBills[j].mAAIDInvoiceCurrency = m_arrPendingBills[j].mBAIDInvoiceCurrency / m_arrPendingBills[j].mBAIDConversionRate;
                                m_arrPendingBills[j].mAAIDLocalCurrency = m_arrPendingBills[j].mAAIDInvoiceCurrency * m_arrPendingBills[j].mBAIDLocalConversionRate;
                                m_arrPendingBills[j].dDiscountAmount = m_arrPendingBills[j].dActualDiscountAmount;
                                // For example, with 1000 to spread over balances of 600 and 700,
                                // the first bill takes all 600 here and 400 is left for the next
                                // bill.
                                dBillAmount = dBillAmount - m_arrPendingBills[j].mBAIDInvoiceCurrency;
                            }
                            else if (tbAmountToAdjustInBaseCurrencyValue > 0)
                            {
                                // This is a partial adjustment: continuing the example, the second
                                // bill takes the remaining 400 of its 700, gets no discount, and
                                // the tag's amount drops to zero.
                                m_arrPendingBills[j].mAAIDBaseCurrency = dBillAmount;
                                m_arrPendingBills[j].mAAIDInvoiceCurrency = dBillAmount / m_arrPendingBills[j].mBAIDConversionRate;
                                m_arrPendingBills[j].mAAIDLocalCurrency = m_arrPendingBills[j].mAAIDInvoiceCurrency * m_arrPendingBills[j].mBAIDLocalConversionRate;
                                m_arrPendingBills[j].dDiscountAmount = 0;
                                dBillAmount = 0;
                            }
                            else
                            {
                                // When the amount to adjust is not positive, the whole bill
                                // balance is marked as adjusted without a discount, and the tag's
                                // amount is still set to zero.
                                m_arrPendingBills[j].mAAIDBaseCurrency = m_arrPendingBills[j].mBAIDInvoiceCurrency;
                                m_arrPendingBills[j].mAAIDInvoiceCurrency = m_arrPendingBills[j].mBAIDInvoiceCurrency / m_arrPendingBills[j].mBAIDConversionRate;
                                m_arrPendingBills[j].mAAIDLocalCurrency = m_arrPendingBills[j].mAAIDInvoiceCurrency * m_arrPendingBills[j].mBAIDLocalConversionRate;
                                m_arrPendingBills[j].dDiscountAmount = 0;
                                dBillAmount = 0;
                            }
                        }

                        //Exchange Difference in case there is a adjustment of an amount being non zero
                        //If original amount and current adjusted amount is same then Exchange Difference shall be...
                        decimal dExchangeDiff = 0;
                        // This runs for every bill the inner loop reaches, whatever its tag.
                        // Equality means the whole balance was settled, so the difference is
                        // measured against the bill's original amount; a partial settlement uses
                        // only the rate gap applied to the adjusted invoice amount.
                        if (Convert.ToDecimal(m_arrPendingBills[j].mAAIDBaseCurrency) == Convert.ToDecimal(m_arrPendingBills[j].mBAIDInvoiceCurrency))
                        {
                            //Exchange Difference amount between the previous cr/dr amount vsthis current cr/dr amount
                            // In case whole of the balance amount of ref is adjusted dbacreditbal - debits = current amount
                            dExchangeDiff = (m_arrPendingBills[j].dPreviousAdjustedAmount + m_arrPendingBills[j].mAAIDBaseCurrency - m_arrPendingBills[j].OriginalAmount + m_arrPendingBills[j].dDiscountAmount);
                        }
                        else
                        {
                            //Exchange Difference amount between the current cr/dr amount vs this current cr/dr amount
                            dExchangeDiff = ((Convert.ToDecimal(m_arrPendingBills[j].mBAIDConversionRate) - Convert.ToDecimal(m_arrPendingBills[j].mBATDConversionRate)) * Convert.ToDecimal(m_arrPendingBills[j].mAAIDInvoiceCurrency));
                        }
                        // The stored difference takes the sign of the voucher amount, because
                        // dBillAmount was made absolute.
                        m_arrPendingBills[j].mExchangeDifference = dExchangeDiff * (m_bPositiveAmount ? 1 : -1);

                        //Compares Current Conv with Last One and Calculates Sodest, And Amt recieved.
                        if (bUseLocalCurrency && m_iFATagId > 0)
                        {
                            // The local-currency difference is kept only when local currency is in
                            // use and a positive FA tag id is set; it is the local rate gap times
                            // the adjusted invoice amount.
                            decimal dEDiff = ((Convert.ToDecimal(m_arrPendingBills[j].mBAIDLocalConversionRate) - Convert.ToDecimal(m_arrPendingBills[j].mBATDLocalConversionRate)) * Convert.ToDecimal(m_arrPendingBills[j].mAAIDInvoiceCurrency));
                            m_arrPendingBills[j].mLocalExchangeDiff = dEDiff * (m_bPositiveAmount ? 1 : -1);
                        }
                    }
                    
                }
                //Any remaining amount has to be adjusted to new reference
                if (dBillAmount > 0)
                {
                    // This check sees dBillAmount as left by the final tag bucket. Any positive
                    // remainder becomes a new reference amount.
                    PickNewRef(CallingType.AddingAmount);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are written to a log file named with the current time and are not
                // rethrown, so the caller goes on with whatever bill values were already set.
                FConvert.LogFile("AutoAdjust" + System.DateTime.Now.ToString() + ".log", "AdjustFIFO:Exception:" + ex.ToString());
            }
        }

        // Adjust in New Reference
        // If Pending Bills is Null in this case the Amount is being adjusted against a new Reference
        private void PickNewRef(CallingType CallingType)
        {
            try
            {
                
                // The sums come from m_lstPendingBills, in base and in native currency, and stand
                // for what is already settled against existing bills.
                decimal dAmountAdjustment = m_lstPendingBills.Sum(p => p.mAAIDBaseCurrency);
                decimal dAmountAdjustmentTranCurr = m_lstPendingBills.Sum(p => p.mNativeCurrency);
               
                //Finding the Combo index to Adjust against with the selected references
                //This is mainly because if one has selected old references to Adjust they would have been selected in the Adjust Against Box

                if (m_arrAdjustedReferences != null)
                {
                    // Among the current rows, the last one of type Advance or New decides the
                    // selection: Advance gives 1 and New gives 0. Other types leave the index as
                    // it was.
                    for (int j = 0; j < m_arrAdjustedReferences.Length; j++)
                    {
                        // Find out if the selected Voucher is advance or reference
                        if (m_arrAdjustedReferences[j].CurrentRow)
                        {
                            if (m_arrAdjustedReferences[j].iRefType == (int)ReferenceType.Advance)
                            {
                                AdjustBillsSelectedIndex = 1;
                            }
                            else if (m_arrAdjustedReferences[j].iRefType == (int)ReferenceType.New)
                            {
                                AdjustBillsSelectedIndex = 0;
                            }
                        }
                    }
                }

                // Without invoice-currency maintenance all arithmetic is done in base currency,
                // and the transaction-currency figures are copied from it.
                if (!bMaintainInInvoiceCurrency)
                {
                    if (CallingType == CallingType.AddingAmount) //we need to handle for only the first adjustement
                    {
                        // On Account Amount Should be default to 0 in case new ref is present
                        if ((tbAmountToAdjustInBaseCurrencyValue) >= 0) 
                            if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) - dAmountAdjustment) - Convert.ToDecimal(m_dOnAccountAmount), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals)) >= 0)
                            {

                                // The new reference gets the rounded remainder after existing
                                // adjustments and on account; for example 1000 - 600 - 100 gives
                                // 300. Nothing is assigned if that remainder rounds below zero.
                                m_dNewRefAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) - dAmountAdjustment) - Convert.ToDecimal(m_dOnAccountAmount), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                                m_dNewRefAmountTranCurr = m_dNewRefAmount;
                                // some more changes after this to handle instalments
                                if (m_objReferenceType == ReferenceType.Instalment)
                                {
                                    // For instalment references, the new reference amount is
                                    // spread further by CalculeteInstalments.
                                    CalculeteInstalments();
                                }
                            }
                    }
                    else if (tbAmountToAdjustInBaseCurrencyValue >= 0)
                                if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((tbAmountToAdjustInBaseCurrencyValue - dAmountAdjustment) - m_dNewRefAmount, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals)) >= 0)
                    {

                        // For any other calling type the roles swap: on account takes what is left
                        // after adjustments and the new reference, for example 1000 - 600 - 300 =
                        // 100.
                        m_dOnAccountAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((tbAmountToAdjustInBaseCurrencyValue - dAmountAdjustment) - m_dNewRefAmount, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                        // there is no instalment handling, since we will not allow on account when referencetype = instalment
                        m_dOnAccountAmountTranCurr = m_dOnAccountAmount;
                    }
                }
                else
                {
                    if (CallingType == CallingType.AddingAmount)
                    {
                        if ((tbAmtToAdjInTransCurrencyValue) >= 0)
                        {
                            if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue) - dAmountAdjustmentTranCurr) - m_dOnAccountAmountTranCurr, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)) >= 0)
                            {
                                // A negative sum of native adjustments counts as zero here, so it
                                // cannot inflate the new reference; this transaction-currency
                                // value is not rounded.
                                m_dNewRefAmountTranCurr = (tbAmtToAdjInTransCurrencyValue - (dAmountAdjustmentTranCurr < 0 ? 0 : dAmountAdjustmentTranCurr) - m_dOnAccountAmountTranCurr);
                                // The base-currency new reference is derived from the transaction
                                // value through the bill filter rate and then rounded, rather than
                                // computed on its own.
                                m_dNewRefAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_dNewRefAmountTranCurr * m_objBillFilter.dRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));

                                if (m_objReferenceType == ReferenceType.Instalment)
                                {
                                    CalculeteInstalments();
                                }
                            }
                        }
                        else
                        {
                            // When Amount is < 0 then we need give away all the amounts on the adjusted.
                            m_dNewRefAmountTranCurr = Math.Abs(m_dTransactionCurrencyAmount);
                            m_dNewRefAmount = Math.Abs(m_dAmount);
                        }

                    }
                    else if (tbAmtToAdjInTransCurrencyValue >= 0)
                    {
                        if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((tbAmtToAdjInTransCurrencyValue - dAmountAdjustmentTranCurr) - m_dNewRefAmountTranCurr, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)) >= 0)
                        {
                            m_dOnAccountAmountTranCurr = (tbAmtToAdjInTransCurrencyValue - dAmountAdjustmentTranCurr) - m_dNewRefAmountTranCurr;
                            m_dOnAccountAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((tbAmountToAdjustInBaseCurrencyValue - dAmountAdjustment) - m_dNewRefAmount, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                        }
                    }

                }

                // When an advance is selected and other vouchers have already adjusted more
                // (tbNewRefAmountAdjValue, filled by GetAdjustedAmountAgainstNewRef) than the new
                // reference now holds, DialogResult is set to false and both values are logged.
                if (Convert.ToInt16(AdjustBillsSelectedIndex) == 1 && tbNewRefAmountAdjValue > decimal.Zero && tbNewRefAmountAdjValue > m_dNewRefAmount)
                {
                    DialogResult = false;
                    FConvert.LogFile("AutoAdjust" + System.DateTime.Now.ToString() + ".log", "PickNewRef:tbNewRefAmountAdjValue:" + tbNewRefAmountAdjValue + " m_dNewRefAmount:" + m_dNewRefAmount);
                }

                // After this call the values assigned in the above sections..
                // have to be returned to this calling process & assign the values that have been assigned in the form
                AssignAdjustmentValues();

            }
            catch (Exception ex)
            {
                FConvert.LogFile("AutoAdjust" + System.DateTime.Now.ToString() + ".log", "PickNewRef:Exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// Collects what other vouchers have already adjusted against the current new references,
        /// stores it on each reference, and fills the adjusted and balance fields that PickNewRef
        /// later checks.
        /// </summary>
        private void GetAdjustedAmountAgainstNewRef()
        {
            AdjustedVouchers[] objAdjustedVouchers = null;
            decimal dAmountAdjusted = 0;
            decimal dAmountAdjustedInVTCurrency = 0;

            // Only rows of type New that are also the current row are queried.
            List<long> lstRef = new List<long>();
            if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length > 0)
            {
                for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                {
                    if (m_arrAdjustedReferences[i].iRefType == (int)ReferenceType.New)
                    {
                        if (m_arrAdjustedReferences[i].CurrentRow)
                            lstRef.Add(m_arrAdjustedReferences[i].iRef);
                    }
                }
            }

            // The lookup runs only when at least one new reference was found; otherwise
            // objAdjustedVouchers stays null and the display fields below keep their earlier
            // values.
            if (lstRef.Count > 0)
            {
                //chk the whether the new reference is part of another reference inviosolated currency if raised in foreign currency
                objAdjustedVouchers = objVoucherPopups.GetAdjustedVouchers(lstRef.ToArray(), 0, m_iCompanyId);
            }

            if (m_arrAdjustedReferences != null)
            {
                if (m_arrAdjustedReferences.Length > 0)
                {
                    for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                    {
                        if (m_arrAdjustedReferences[i].iRefType == (int)ReferenceType.New)
                        {
                            // Every New-type reference, current or not, is reset before totals are
                            // added, so running this again does not double its previous amounts.
                            m_arrAdjustedReferences[i].dPreviousAdjustedAmount = 0;
                            m_arrAdjustedReferences[i].dPreviousAdjustedAmountTC = 0;
                        }

                    }
                }
            }
            if (objAdjustedVouchers != null && objAdjustedVouchers.Length > 0)
            {
                for (int i = 0; i < objAdjustedVouchers.Length; i++)
                {
                    // Base and transaction-currency totals are summed over every returned voucher,
                    // and each voucher is also added to each reference whose iRef matches it.
                    dAmountAdjusted += objAdjustedVouchers[i].AdjustedAmount;
                    dAmountAdjustedInVTCurrency += objAdjustedVouchers[i].Amount;
                    
                    if (m_arrAdjustedReferences != null)
                    {
                        if (m_arrAdjustedReferences.Length > 0)
                        {
                            for (int j = 0; j < m_arrAdjustedReferences.Length; j++)
                            {
                                if (m_arrAdjustedReferences[j].iRef == objAdjustedVouchers[i].iRef)
                                {
                                    m_arrAdjustedReferences[j].dPreviousAdjustedAmount = m_arrAdjustedReferences[j].dPreviousAdjustedAmount + objAdjustedVouchers[i].AdjustedAmount;
                                    m_arrAdjustedReferences[j].dPreviousAdjustedAmountTC = m_arrAdjustedReferences[j].dPreviousAdjustedAmountTC + objAdjustedVouchers[i].Amount;
                                }
                            }
                        }
                    }
                }
                // Absolute values are shown, rounded with the default-currency rules for base and
                // with the transaction-currency rules for the transaction figure.
                tbNewRefAmountAdjValue = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(dAmountAdjusted), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                tbNewRefAmountAdjValueTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(dAmountAdjustedInVTCurrency), m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

                // A zero new reference shows a zero balance instead of a negative one.
                if (m_dNewRefAmount == 0)
                {
                    tbNewRefBalAmountValue = 0;
                    tbNewRefBalAmountValueTranCurr = 0;

                }

                else
                {
                    // The balance is the new reference minus what has already been adjusted; for
                    // example, 500 with -200 adjusted gives 300.
                    tbNewRefBalAmountValue = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(m_dNewRefAmount) - Math.Abs(dAmountAdjusted), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                    tbNewRefBalAmountValueTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(m_dNewRefAmountTranCurr) - Math.Abs(dAmountAdjustedInVTCurrency), m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                }
            }
        }


        // This is for Advanced entry
        private void AdvanceAdjustments()
        {
            // If existing adjustments exceed the new reference amount, mAAIDBaseCurrency is
            // cleared on every pending bill; a null pending-bill array ends in the logged
            // exception.
            try
            {
                // If existing adjustments are more than the amount then equate to 0 ...
                if (GetAdjustmentsmAAdIDBaseCurrency() > m_dNewRefAmount)
                {
                    for (int i = 0; i < m_arrPendingBills.Length; i++)
                    {
                        m_arrPendingBills[i].mAAIDBaseCurrency = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("AutoAdjust" + System.DateTime.Now.ToString() + ".log", "AdvanceAdjustments:Exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// Returns true only when the amount to adjust is fully covered. For example, 1000 - 600
        /// adjusted - 100 on account - 300 new reference = 0 passes, while any non-zero result
        /// fails. A non-positive amount skips this test.
        /// </summary>
        private bool CheckAdjustments()
        {
            try
            {
                // Amount to Adjust = Existing Adjustments(ie. mAAIDBaseCurrency) + OnAccount + NewRef

                // Adjust Amount should be Zero if the vouchers are adjustment....
                if (tbAmountToAdjustInBaseCurrencyValue > 0) // Somtimes Cr/DR Party Bal will be Negative also. in that case Do Not check Adjustments.
                    if ((tbAmountToAdjustInBaseCurrencyValue - Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(GetAdjustmentsmAAIDBaseCurrency(), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals)) - m_dOnAccountAmount - m_dNewRefAmount) != 0)
                        return false;

                // Instalments had an issue with total not getting matched.. decimal precision issue.
                if (m_objReferenceType == ReferenceType.Instalment)
                {
                    // For instalments, the exact decimal equality with the instalment total is
                    // required as well; any exception also yields false.
                    if (m_dNewRefAmount != GetInstallmentsmBATDBaseCurrency())
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        // Based on Amount Calculate the Tag Id for the correct AR/AP Tag
        private int GetARAPNewRefTagValue(int iARTag, int iAPTag)
        {
            try
            {
                // With AccountTypes.All, the side is chosen from the sign of the bill filter
                // amount together with whether the voucher type counts as sales.
                if (m_iAccountTypes == AccountTypes.All)
                {
                    // For the Both we have to make use of the Amount to get the Correct Tag Value
                    if ((m_objBillFilter.dAmount > 0 && FConvert.IsItSales((int)m_iVTType)) || (m_objBillFilter.dAmount < 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        // A positive sales amount or a negative non-sales amount gives AP, except
                        // outward credit notes and sales returns, which give AR.
                        if (m_iVTType == VTTYPE.OutwardCreditNote || m_iVTType == VTTYPE.SalesReturn) { return iARTag; } else { return iAPTag; }
                    }
                    else if ((m_objBillFilter.dAmount < 0 && FConvert.IsItSales((int)m_iVTType)) || (m_objBillFilter.dAmount > 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        // The opposite sign pattern gives AR, except outward debit notes and
                        // purchase returns, which give AP.
                        if (m_iVTType == VTTYPE.OutwardDebitNote || m_iVTType == VTTYPE.PurchiseReturn) { return iAPTag; } else { return iARTag; }
                    }
                    else
                    {
                        // A zero amount falls through to here: QuotationOut gives AP and every
                        // other type gives AR.
                        if (m_iVTType == VTTYPE.QuotationIn)
                            return iARTag;
                        else if (m_iVTType == VTTYPE.QuotationOut)
                            return iAPTag;
                        else
                            return iARTag;
                    }
                }
                else
                {
                    // Outside All, Assets or SalesReturn gives AR and Liability or PurchiseReturn
                    // gives AP; anything else falls through to the 0 return.
                    if (m_iAccountTypes == AccountTypes.Assets || m_iVTType == VTTYPE.SalesReturn) { return iARTag; } else if (m_iAccountTypes == AccountTypes.Liability || m_iVTType == VTTYPE.PurchiseReturn) { return iAPTag; }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("AutoAdjust" + System.DateTime.Now.ToString() + ".log", "GetARAPNewRefTagValue:Exception:" + ex.ToString());
            }
            // 0 means no tag was chosen and is also what an exception yields.
            return 0;
        }

        private int GetARAPAgainstRefTagValue(int iARTag, int iAPTag)
        {
            try
            {
                // Unlike the new-reference helper, account type and return voucher types are
                // checked before All, so a SalesReturn gives AR even when all account types are
                // selected.
                if (m_iAccountTypes == AccountTypes.Assets || m_iVTType == VTTYPE.SalesReturn) { return iARTag; }
                else if (m_iAccountTypes == AccountTypes.Liability || m_iVTType == VTTYPE.PurchiseReturn) { return iAPTag; }
                else if (m_iAccountTypes == AccountTypes.All)
                {
                    // The sign is taken from m_dAmount, not from the bill filter amount; for
                    // example, a sales voucher with m_dAmount 500 gives AP.
                    if ((m_dAmount > 0 && FConvert.IsItSales((int)m_iVTType)) || (m_dAmount < 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        return iAPTag;
                    }
                    else if ((m_dAmount < 0 && FConvert.IsItSales((int)m_iVTType)) || (m_dAmount > 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        // A negative sales amount or a positive non-sales amount gives AR, the
                        // reverse of the new-reference default.
                        return iARTag;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("AutoAdjust" + System.DateTime.Now.ToString() + ".log", "GetARAPAgainstRefTagValue:Exception:" + ex.ToString());
            }
            // A zero m_dAmount under All matches no branch and returns 0, as does an exception.
            return 0;
        }

        #endregion
    }
}
