/*
 * Builds the adjustment rows that the auto-adjust step stores in m_arrAdjustedBills. It reads them
 * from fields the class already holds: adjusted references, installment rows, breakup-by-tag rows
 * and pending bills. OK first takes the current new-reference and on-account reference ids, then
 * branches on m_objReferenceType. Installment rows are stamped and copied, CombineAsOne spreads
 * the pending new-reference plus on-account amount over breakup rows, and CombineAsNewRef builds
 * at most one new-reference row and one on-account row. Zero-amount rows for the new reference are
 * then dropped, and pending bills with adjusted amounts are appended, each followed by a VAT/tax
 * discount row when it carries a discount. Exceptions are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Data.SqlClient;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
namespace Focus.Transactions.BL
{
    public partial class AutoAdjustBills
    {
        /// <summary>
        /// Rounds dValue with FConvert.RoundOff, using the round-off step and the rounding type
        /// cast from the byte, and returns the result as text. OK does not call this method; it
        /// calls the four-argument DecimalPrecisionVal version, which also takes a decimal count.
        /// </summary>
        public String GetDecimalStringValueWithNoOfDecimal(double dValue, double dGeneralRoundOff, byte bRoundingType)
        {
            return FConvert.RoundOff(dValue, dGeneralRoundOff, (RoundingType)bRoundingType).ToString();
        }

        /// <summary>
        /// Static, so one list is shared by every AutoAdjustBills instance in the process rather
        /// than held per instance.
        /// </summary>
        static List<IdNamePair> m_lstSubLedger = new List<IdNamePair>();

        #region AutoAdjust

        /// <summary>
        /// Takes no arguments and returns nothing; it works only through instance fields. The
        /// caller must set the bill filter, references, breakup rows, pending bills and amounts
        /// before calling, and reads m_arrAdjustedBills, m_dAmount and m_dBaseAmount afterwards. An
        /// exception before the final assignments leaves those outputs unchanged. Element writes
        /// already made into the field arrays stay in place, because those arrays are changed
        /// directly.
        /// </summary>
        private void OK()
        {
            try
            {
                List<BillAdjustment> lstBillAdjustments = new List<BillAdjustment>();
                // Running total of the in-gross adjusted base amounts of the pending bills that
                // qualify in the last loop.
                decimal dTotAAdIDBaseCurrency = 0;
                // Points in turn at m_arrInstallments, m_arrBreakupByTag and m_arrPendingBills.
                // Writes to its elements therefore change the elements of those field arrays,
                // because the array object is shared, not duplicated.
                BillAdjustment[] arrMatBillAdjustments = null;
                // Zero means no current reference of that kind was found; later tests treat a
                // value above zero as an existing reference.
                long iRef = 0;
                long iRefOnAcc = 0;
                int iBodyId = 0;

                #region Filter Criteria Creation

                // Used only for the rows built in the CombineAsNewRef branch.
                iBodyId = m_objBillFilter.iBodyId;

                #endregion

                #region GetRefNums

                // Only entries flagged CurrentRow are read. If several current entries share a
                // type, the later one wins; for example, New refs 7 then 9 leave iRef at 9.
                if (m_arrAdjustedReferences != null)
                {
                    for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                    {
                        if (m_arrAdjustedReferences[i].CurrentRow)
                        {
                            if (m_arrAdjustedReferences[i].iRefType == (byte)ReferenceType.New)
                            {
                                iRef = m_arrAdjustedReferences[i].iRef;
                            }
                            if (m_arrAdjustedReferences[i].iRefType == (byte)ReferenceType.OnAccount)
                            {
                                iRefOnAcc = m_arrAdjustedReferences[i].iRef;
                            }
                        }
                    }
                }

                #endregion

                #region Get the installment ref types

                // Installment rows are produced only when a new-reference or on-account amount is
                // positive and installments exist; otherwise this branch adds nothing.
                if (m_objReferenceType == ReferenceType.Installments)
                {
                    if ((m_dNewRefAmount > 0 || m_dOnAccountAmount > 0) && m_arrInstallments != null)
                    {
                        arrMatBillAdjustments = m_arrInstallments;

                        for (int i = 0; i < arrMatBillAdjustments.Length; i++)
                        {
                            if (m_arrAdjustedReferences != null)
                            {
                                // Installment i is paired by position with adjusted reference i,
                                // and CurrentRow is not checked here. An OnAccount reference maps
                                // to the Installments type while keeping its id.
                                if (m_arrAdjustedReferences.Length > i)
                                {
                                    if (m_arrAdjustedReferences[i].iRefType == (byte)ReferenceType.New)
                                    {
                                        arrMatBillAdjustments[i].iRef = m_arrAdjustedReferences[i].iRef;
                                        arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.New;
                                    }
                                    else if (m_arrAdjustedReferences[i].iRefType == (byte)ReferenceType.OnAccount)
                                    {
                                        arrMatBillAdjustments[i].iRef = m_arrAdjustedReferences[i].iRef;
                                        arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.Installments;
                                    }
                                }
                                else if (iRef > 0 || m_dNewRefAmount > 0)
                                {
                                    arrMatBillAdjustments[i].iRef = 0;
                                    arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.New;
                                }
                                else
                                {
                                    arrMatBillAdjustments[i].iRef = 0;
                                    arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.OnAccount;
                                }
                            }
                            else if (iRef > 0 || m_dNewRefAmount > 0)
                            {
                                arrMatBillAdjustments[i].iRef = 0;
                                arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.New;
                            }
                            else
                            {
                                arrMatBillAdjustments[i].iRef = 0;
                                arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.OnAccount;
                            }
                            arrMatBillAdjustments[i].iCode = m_objBillFilter.iCustomerId;
                            // Bill-currency amount is the base amount divided by the filter rate;
                            // base 1000 at rate 4 gives 250.
                            arrMatBillAdjustments[i].mBATDBillCurrency = arrMatBillAdjustments[i].mBATDBaseCurrency / m_objBillFilter.dRate;
                            arrMatBillAdjustments[i].mNativeCurrency = arrMatBillAdjustments[i].mBATDBaseCurrency;
                            arrMatBillAdjustments[i].iMasterTypeId = m_iNewRefMasterTypeId;
                            arrMatBillAdjustments[i].mBATDConversionRate = m_objBillFilter.dRate;
                            // Account and product come from the first breakup row, so this branch
                            // needs m_arrBreakupByTag to have at least one element. An empty or
                            // null array raises an exception here that the outer catch logs.
                            arrMatBillAdjustments[i].iAccount = m_arrBreakupByTag[0].iAccount;
                            arrMatBillAdjustments[i].iProduct = m_arrBreakupByTag[0].iProduct;
                            arrMatBillAdjustments[i].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                            arrMatBillAdjustments[i].NegetiveAmount = !m_bPositiveAmount;
                            arrMatBillAdjustments[i].sNarration = m_sNarration;
                            arrMatBillAdjustments[i].iBodyId = 0;
                            // Only when no base-currency amount to adjust was entered is each
                            // installment's base amount summed into m_dAmount. m_dAmount is
                            // replaced later with the adjusted-amount field.
                            if (tbAmountToAdjustInBaseCurrencyValue == 0)
                            {
                                m_dAmount += arrMatBillAdjustments[i].mBATDBaseCurrency;
                            }
                            // Invoice-currency mode uses the filter's transaction currency id;
                            // otherwise it uses the base currency id. The same choice is repeated
                            // for every row built below.
                            arrMatBillAdjustments[i].iCurrencyId = bMaintainInInvoiceCurrency == true ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                            lstBillAdjustments.Add(arrMatBillAdjustments[i]);
                        }
                    }
                }
                else if (m_objReferenceType == ReferenceType.CombineAsOne)
                {
                    #region Reference Type == CombineAsOne

                    // The pending totals start as the sum of the new-reference and on-account
                    // amounts in base and in transaction currency. Each breakup row takes its
                    // share from them in order.
                    arrMatBillAdjustments = m_arrBreakupByTag;
                    decimal dPendingBaseCurrency = 0;
                    decimal dPendingTransactionCurrency = 0;
                    dPendingBaseCurrency = m_dNewRefAmount + m_dOnAccountAmount;
                    dPendingTransactionCurrency = m_dNewRefAmountTranCurr + m_dOnAccountAmountTranCurr;

                    for (int i = 0; i < arrMatBillAdjustments.Length; i++)
                    {
                        // This test does not depend on the row, so either every breakup row is
                        // considered or none is.
                        if (iRef > 0 || m_dNewRefAmount > 0 || iRefOnAcc > 0 || m_dOnAccountAmount > 0)
                        {
                            // Rows with a zero base amount are skipped unless the adjusted total
                            // is non-zero.
                            if (arrMatBillAdjustments[i].mBATDBaseCurrency != 0 || txtblkAmountadjusted != 0)
                            {
                                // The tag is replaced with the value GetARAPNewRefTagValue gives
                                // for the row's AR and AP tags. The reference matching below
                                // compares against this new tag.
                                arrMatBillAdjustments[i].iTag = GetARAPNewRefTagValue(arrMatBillAdjustments[i].iARTag, arrMatBillAdjustments[i].iAPTag);
                                arrMatBillAdjustments[i].iMasterTypeId = m_iNewRefMasterTypeId;
                                arrMatBillAdjustments[i].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                // Cleared so that the subtraction when accumulating m_dAmount
                                // takes nothing off this row.
                                arrMatBillAdjustments[i].mAAIDBaseCurrency = 0;
                                arrMatBillAdjustments[i].NegetiveAmount = !m_bPositiveAmount;

                                if (!bMaintainInInvoiceCurrency)
                                {
                                    // When a base-currency amount to adjust was entered, each row
                                    // is capped at its own base amount until the pending total
                                    // runs short. Example: pending 1500 and rows of 1000 and 800.
                                    // Row one keeps 1000, leaving 500 pending. Row two is cut to
                                    // 500, and any later row gets 0.
                                    if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) != 0)
                                    {
                                        if (dPendingBaseCurrency > arrMatBillAdjustments[i].mBATDBaseCurrency)
                                        {
                                            arrMatBillAdjustments[i].mBATDBaseCurrency = arrMatBillAdjustments[i].mBATDBaseCurrency;
                                            arrMatBillAdjustments[i].mBATDBillCurrency = arrMatBillAdjustments[i].mBATDBaseCurrency / m_objBillFilter.dRate;
                                        }
                                        else
                                        {

                                            arrMatBillAdjustments[i].mBATDBaseCurrency = dPendingBaseCurrency;
                                            arrMatBillAdjustments[i].mBATDBillCurrency = dPendingBaseCurrency / m_objBillFilter.dRate;
                                        }
                                        dPendingBaseCurrency = dPendingBaseCurrency - arrMatBillAdjustments[i].mBATDBaseCurrency;
                                        dPendingTransactionCurrency = dPendingTransactionCurrency - arrMatBillAdjustments[i].mBATDBillCurrency;
                                    }
                                    else
                                    {
                                        arrMatBillAdjustments[i].mBATDBaseCurrency = dPendingBaseCurrency;
                                        arrMatBillAdjustments[i].mBATDBillCurrency = dPendingBaseCurrency / m_objBillFilter.dRate;
                                        dPendingBaseCurrency = 0;
                                        dPendingTransactionCurrency = 0;
                                    }
                                }
                                else
                                {
                                    // Same capping in invoice-currency mode. When the pending
                                    // total runs short, the row takes the pending transaction
                                    // amount directly instead of dividing by the rate.
                                    if (Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue) != 0)
                                    {
                                        if (dPendingBaseCurrency > arrMatBillAdjustments[i].mBATDBaseCurrency)
                                        {
                                            arrMatBillAdjustments[i].mBATDBaseCurrency = arrMatBillAdjustments[i].mBATDBaseCurrency;
                                            arrMatBillAdjustments[i].mBATDBillCurrency = arrMatBillAdjustments[i].mBATDBillCurrency;
                                        }
                                        else
                                        {
                                            arrMatBillAdjustments[i].mBATDBaseCurrency = dPendingBaseCurrency;
                                            arrMatBillAdjustments[i].mBATDBillCurrency = dPendingTransactionCurrency;
                                        }
                                        dPendingBaseCurrency = dPendingBaseCurrency - arrMatBillAdjustments[i].mBATDBaseCurrency;
                                        dPendingTransactionCurrency = dPendingTransactionCurrency - arrMatBillAdjustments[i].mBATDBillCurrency;
                                    }
                                    else
                                    {
                                        arrMatBillAdjustments[i].mBATDBaseCurrency = dPendingBaseCurrency;
                                        arrMatBillAdjustments[i].mBATDBillCurrency = dPendingTransactionCurrency;
                                        dPendingBaseCurrency = 0;
                                        dPendingTransactionCurrency = 0;
                                    }
                                }
                                // Local currency amounts are filled only when local currency is in
                                // use and m_iFATagId is positive. Here local = bill amount × local
                                // exchange rate, with no rounding, unlike the CombineAsNewRef
                                // rows.
                                if (bUseLocalCurrency)
                                {
                                    if (m_iFATagId > 0)
                                    {
                                        arrMatBillAdjustments[i].iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                        arrMatBillAdjustments[i].mBATDLocalConversionRate = m_LocalCurrency.ExchangeRate;
                                        arrMatBillAdjustments[i].mBATDLocalCurrency = arrMatBillAdjustments[i].mBATDBillCurrency * m_LocalCurrency.ExchangeRate;
                                    }
                                }

                                m_dAmount = m_dAmount + arrMatBillAdjustments[i].mBATDBaseCurrency - arrMatBillAdjustments[i].mAAIDBaseCurrency;

                                // Native amount follows the currency mode: bill currency in
                                // invoice mode, base currency otherwise.
                                if (bMaintainInInvoiceCurrency)
                                {
                                    arrMatBillAdjustments[i].mNativeCurrency = arrMatBillAdjustments[i].mBATDBillCurrency;
                                }
                                else
                                {
                                    arrMatBillAdjustments[i].mNativeCurrency = arrMatBillAdjustments[i].mBATDBaseCurrency;
                                }
                                arrMatBillAdjustments[i].mBATDConversionRate = m_objBillFilter.dRate;
                                Boolean bRowAdded = false;
                                Boolean bRowOnAccAdded = false;
                                // Each current adjusted reference is tried against this row, and a
                                // later match overwrites an earlier one. A New reference must
                                // carry the same tag as the row. Any OnAccount reference matches.
                                if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length != 0)
                                {
                                    for (int j = 0; j < m_arrAdjustedReferences.Length; j++)
                                    {
                                        if (m_arrAdjustedReferences[j].CurrentRow)
                                        {
                                            // When both the account and product new-ref flags are
                                            // set, only tag-matched New and OnAccount references
                                            // apply. Otherwise a New reference with a different
                                            // tag can still be used when it is the only New one.
                                            if (m_bAccountNewRef && m_bProductNewRef)
                                            {
                                                if (m_arrAdjustedReferences[j].iRefType == (byte)ReferenceType.New && m_arrAdjustedReferences[j].iTag == arrMatBillAdjustments[i].iTag)
                                                {
                                                    arrMatBillAdjustments[i].iRef = m_arrAdjustedReferences[j].iRef;
                                                    arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.New;
                                                    bRowAdded = true;
                                                }
                                                else if (m_arrAdjustedReferences[j].iRefType == (byte)ReferenceType.OnAccount)
                                                {
                                                    arrMatBillAdjustments[i].iRef = m_arrAdjustedReferences[j].iRef;
                                                    arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.OnAccount;
                                                    bRowOnAccAdded = true;
                                                }
                                            }
                                            else if (m_arrAdjustedReferences[j].iRefType == (byte)ReferenceType.New && m_arrAdjustedReferences[j].iTag == arrMatBillAdjustments[i].iTag)
                                            {
                                                arrMatBillAdjustments[i].iRef = m_arrAdjustedReferences[j].iRef;
                                                arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.New;
                                                bRowAdded = true;
                                            }
                                            else if (m_arrAdjustedReferences[j].iRefType == (byte)ReferenceType.OnAccount)
                                            {
                                                arrMatBillAdjustments[i].iRef = m_arrAdjustedReferences[j].iRef;
                                                arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.OnAccount;
                                                bRowOnAccAdded = true;
                                            }
                                            else
                                            {
                                                // Counts New references over the whole array,
                                                // including entries not flagged CurrentRow.
                                                int iCount = 0;
                                                for (int k = 0; k < m_arrAdjustedReferences.Length; k++)
                                                {
                                                    if (m_arrAdjustedReferences[k].iRefType == (byte)ReferenceType.New)
                                                        iCount++;
                                                }
                                                if (m_arrAdjustedReferences[j].iRefType == (byte)ReferenceType.New && iCount == 1)
                                                {
                                                    arrMatBillAdjustments[i].iRef = m_arrAdjustedReferences[j].iRef;
                                                    arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.New;
                                                    bRowAdded = true;
                                                }
                                            }
                                        }
                                    }
                                }

                                // If a new reference applies but no New reference matched, the row
                                // becomes New with id 0. This replaces an on-account match, since
                                // only bRowAdded is tested. The on-account fallback to id 0 is
                                // reached only when the New condition fails.
                                if ((iRef > 0 || m_dNewRefAmount > 0) && bRowAdded == false)
                                {
                                    arrMatBillAdjustments[i].iRef = 0;
                                    arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.New;
                                }
                                else if (iRefOnAcc > 0 || Convert.ToDecimal(m_dOnAccountAmount) > 0)
                                {
                                    if (bRowOnAccAdded == false)
                                    {
                                        arrMatBillAdjustments[i].iRef = 0;
                                        arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.OnAccount;
                                    }
                                }

                                arrMatBillAdjustments[i].iCurrencyId = bMaintainInInvoiceCurrency == true ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                                arrMatBillAdjustments[i].sNarration = m_sNarration;

                                lstBillAdjustments.Add(arrMatBillAdjustments[i]);
                            }
                        }
                    }
                    #endregion

                    // Current New or OnAccount references with a zero base amount and a positive
                    // id are appended unchanged except for the against-reference master type id.
                    // These are rows that received no amount in the spread above.
                    if (m_arrAdjustedReferences != null)
                    {
                        for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                        {
                            if (m_arrAdjustedReferences[i].CurrentRow)
                            {
                                if (m_arrAdjustedReferences[i].mBATDBaseCurrency == 0)
                                {
                                    if (m_arrAdjustedReferences[i].iRefType == (byte)ReferenceType.New || m_arrAdjustedReferences[i].iRefType == (byte)ReferenceType.OnAccount)
                                    {
                                        if (m_arrAdjustedReferences[i].iRef > 0)
                                        {
                                            m_arrAdjustedReferences[i].iMasterTypeId = m_iAgainstRefMasterTypeId;
                                            lstBillAdjustments.Add(m_arrAdjustedReferences[i]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                #region Get the Combine as New Ref type

                else if (m_objReferenceType == ReferenceType.CombineAsNewRef)
                {
                    // Builds one New row carrying the whole new-reference amount, using the
                    // current New reference id or 0.
                    if (iRef > 0 || m_dNewRefAmount > 0)
                    {
                        BillAdjustment objBillAdjust = new BillAdjustment();
                        objBillAdjust.sReference = "";
                        objBillAdjust.iBodyId = iBodyId;
                        objBillAdjust.iRefType = (byte)ReferenceType.New;
                        objBillAdjust.iRef = iRef;
                        objBillAdjust.iCode = m_objBillFilter.iCustomerId;
                        objBillAdjust.mBATDBaseCurrency = m_dNewRefAmount;
                        // Invoice-currency mode records the filter rate; base mode records 1,
                        // because bill and native amounts then equal the base amount.
                        objBillAdjust.mBATDConversionRate = bMaintainInInvoiceCurrency == true ? m_objBillFilter.dRate : 1;
                        if (bMaintainInInvoiceCurrency == true)
                        {
                            objBillAdjust.mNativeCurrency = m_dNewRefAmountTranCurr;
                            objBillAdjust.mBATDBillCurrency = m_dNewRefAmountTranCurr;
                        }
                        else
                        {
                            objBillAdjust.mNativeCurrency = m_dNewRefAmount;
                            objBillAdjust.mBATDBillCurrency = m_dNewRefAmount;
                        }

                        if (bUseLocalCurrency)
                        {
                            if (m_iFATagId > 0)
                            {
                                objBillAdjust.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                objBillAdjust.mBATDLocalConversionRate = m_LocalCurrency.ExchangeRate;
                                // Local amount = bill amount × local rate, rounded with the local
                                // currency's round-off, rounding type and decimal count, then
                                // parsed back from text to decimal.
                                objBillAdjust.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjust.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                            }
                        }

                        objBillAdjust.iMasterTypeId = m_iNewRefMasterTypeId;
                        // Due date, tag, account and product come from the first breakup row when
                        // one exists. Otherwise they come from the filter's first breakup entry
                        // and the first adjusted reference. The payment-term amounts come only
                        // from a breakup row.
                        if (m_arrBreakupByTag.Length != 0)
                        {
                            objBillAdjust.dDueDate = m_arrBreakupByTag[0].dDueDate;
                            objBillAdjust.iTag = m_arrBreakupByTag[0].iTag;
                            objBillAdjust.iAccount = m_arrBreakupByTag[0].iAccount;
                            objBillAdjust.iProduct = m_arrBreakupByTag[0].iProduct;
                            objBillAdjust.sNarration = m_sNarration;
                            objBillAdjust.NegetiveAmount = !m_bPositiveAmount;
                            objBillAdjust.mApplyPTOnAmt = m_arrBreakupByTag[0].mApplyPTOnAmt;
                            objBillAdjust.mApplyPTOnAmtTC = bMaintainInInvoiceCurrency == true ? m_arrBreakupByTag[0].mApplyPTOnAmtTC : m_arrBreakupByTag[0].mApplyPTOnAmt;
                        }
                        else
                        {
                            if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length != 0)
                            {
                                objBillAdjust.dDueDate = m_arrAdjustedReferences[0].dDueDate;
                            }
                            // This fallback needs the filter's BreakUpFilter to have at least one
                            // entry.
                            objBillAdjust.iTag = m_objBillFilter.BreakUpFilter[0].iTag;
                            objBillAdjust.iAccount = m_objBillFilter.BreakUpFilter[0].iAccount;
                            objBillAdjust.iProduct = m_objBillFilter.BreakUpFilter[0].iProduct;
                            // In this branch the conversion rate set above is overwritten with 0,
                            // and the payment-term amounts stay at their defaults.
                            objBillAdjust.mBATDConversionRate = 0;
                            objBillAdjust.sNarration = m_sNarration;
                            objBillAdjust.NegetiveAmount = !m_bPositiveAmount;
                        }
                        objBillAdjust.MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                        objBillAdjust.iCurrencyId = bMaintainInInvoiceCurrency == true ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                        lstBillAdjustments.Add(objBillAdjust);
                    }
                    // Builds one OnAccount row with the on-account amount, using the current
                    // OnAccount reference id or 0.
                    if (iRefOnAcc > 0 || m_dOnAccountAmount > 0)
                    {
                        BillAdjustment objBillAdjust = new BillAdjustment();
                        objBillAdjust.sReference = "";
                        objBillAdjust.iBodyId = iBodyId;
                        objBillAdjust.iRefType = (byte)ReferenceType.OnAccount;
                        objBillAdjust.iRef = iRefOnAcc;
                        objBillAdjust.iCode = m_objBillFilter.iCustomerId;
                        objBillAdjust.mBATDBaseCurrency = m_dOnAccountAmount;
                        // Set to the transaction amount, then overwritten just below by the
                        // currency-mode choice.
                        objBillAdjust.mBATDBillCurrency = m_dOnAccountAmountTranCurr;
                        // Unlike the New row, the filter rate is recorded in both currency modes.
                        objBillAdjust.mBATDConversionRate = m_objBillFilter.dRate;
                        if (bMaintainInInvoiceCurrency == true)
                        {
                            objBillAdjust.mNativeCurrency = m_dOnAccountAmountTranCurr;
                            objBillAdjust.mBATDBillCurrency = m_dOnAccountAmountTranCurr;
                        }
                        else
                        {
                            objBillAdjust.mNativeCurrency = m_dOnAccountAmount;
                            objBillAdjust.mBATDBillCurrency = m_dOnAccountAmount;
                        }

                        if (bUseLocalCurrency)
                        {
                            if (m_iFATagId > 0)
                            {
                                objBillAdjust.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objBillAdjust.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjust.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                                objBillAdjust.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                            }
                        }

                        // Due date, tag, account and product come from the first breakup row with
                        // no fallback. An empty breakup array raises an exception here that the
                        // outer catch logs.
                        objBillAdjust.dDueDate = m_arrBreakupByTag[0].dDueDate;
                        objBillAdjust.iMasterTypeId = m_iNewRefMasterTypeId;
                        objBillAdjust.iTag = m_arrBreakupByTag[0].iTag;
                        objBillAdjust.iAccount = m_arrBreakupByTag[0].iAccount;
                        objBillAdjust.iProduct = m_arrBreakupByTag[0].iProduct;
                        objBillAdjust.sNarration = m_sNarration;
                        objBillAdjust.NegetiveAmount = !m_bPositiveAmount;
                        objBillAdjust.MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                        objBillAdjust.iCurrencyId = bMaintainInInvoiceCurrency == true ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                        lstBillAdjustments.Add(objBillAdjust);
                    }
                }
                #endregion
                #endregion
                // Drops rows whose id equals iRef and whose bill amount is zero, but only while a
                // new-reference amount is positive. With iRef 0, this also removes zero-amount
                // rows of any type that carry id 0. The index steps back after each removal so the
                // element shifted into slot i is still checked.
                for (int i = 0; i < lstBillAdjustments.Count(); i++)
                {
                    if (lstBillAdjustments[i].iRef == iRef && lstBillAdjustments[i].mBATDBillCurrency == 0 && m_dNewRefAmount > 0)
                    {
                        lstBillAdjustments.RemoveAt(i);
                        i--;
                    }
                }
                if (m_arrPendingBills != null)
                {
                    arrMatBillAdjustments = m_arrPendingBills;
                    for (int i = 0; i < arrMatBillAdjustments.Length; i++)
                    {
                        // Only pending bills with a positive sum of installment-adjusted and
                        // in-gross-adjusted base amounts are taken. A positive sum means at least
                        // one part is positive, so one of the two type branches below runs.
                        if (arrMatBillAdjustments[i].mAAIDBaseCurrency + arrMatBillAdjustments[i].mAAdIDBaseCurrency > 0)
                        {
                            dTotAAdIDBaseCurrency += arrMatBillAdjustments[i].mAAdIDBaseCurrency;

                            // An installment-adjusted amount takes precedence. The bill becomes an
                            // Installments row, and the InGrossValue type is used only when that
                            // amount is not positive.
                            if (arrMatBillAdjustments[i].mAAIDBaseCurrency > 0)
                            {
                                arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.Installments;
                                arrMatBillAdjustments[i].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                arrMatBillAdjustments[i].dDueDate = m_arrBreakupByTag[0].dDueDate;

                            }
                            else if (arrMatBillAdjustments[i].mAAdIDBaseCurrency > 0)
                            {
                                arrMatBillAdjustments[i].iRefType = (byte)ReferenceType.InGrossValue;
                                arrMatBillAdjustments[i].MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                arrMatBillAdjustments[i].dDueDate = m_arrBreakupByTag[0].dDueDate;
                            }

                            arrMatBillAdjustments[i].NegetiveAmount = !m_bPositiveAmount;
                            arrMatBillAdjustments[i].iCurrencyId = bMaintainInInvoiceCurrency == true ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                            lstBillAdjustments.Add(arrMatBillAdjustments[i]);
                            // Built from the pending bill through the BillAdjustment constructor
                            // that takes one. It becomes a separate VAT/tax discount row only when
                            // that bill has a non-zero discount.
                            BillAdjustment objAdjustment = new BillAdjustment(arrMatBillAdjustments[i]);

                            // For installment-adjusted bills, the discount moves into the
                            // installment-adjusted fields and the conversion rates are carried
                            // over. The discount field is then cleared so it is not counted again.
                            if (arrMatBillAdjustments[i].mAAIDBaseCurrency > 0 && objAdjustment.dDiscountAmount != 0)
                            {
                                objAdjustment.mBAIDConversionRate = objAdjustment.mBATDConversionRate;
                                objAdjustment.mBAIDLocalConversionRate = objAdjustment.mBATDLocalConversionRate;
                                objAdjustment.mAAIDBaseCurrency = objAdjustment.dDiscountAmount;
                                if (bMaintainInInvoiceCurrency == true)
                                {
                                    objAdjustment.mAAIDInvoiceCurrency = objAdjustment.dDiscountAmountTC;
                                    // Native amount = discount ÷ filter rate, rounded with the
                                    // transaction currency's settings. A discount of 100 at rate 4
                                    // gives 25 before rounding.
                                    objAdjustment.mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objAdjustment.mAAIDBaseCurrency) / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                }
                                else
                                {
                                    objAdjustment.mAAIDInvoiceCurrency = objAdjustment.dDiscountAmount;
                                    objAdjustment.mNativeCurrency = objAdjustment.dDiscountAmount;
                                }
                                objAdjustment.mExchangeDifference = 0;
                                objAdjustment.dDueDate = m_arrBreakupByTag[0].dDueDate;
                                objAdjustment.dDiscountAmount = 0;
                                // Local amount = invoice amount × the bill's local conversion
                                // rate, rounded with the bill's own local rounding settings.
                                // Without local currency, the local amount is set to 0.
                                if (bUseLocalCurrency && m_iFATagId > 0)
                                {
                                    objAdjustment.mAAIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objAdjustment.mAAIDInvoiceCurrency) * Convert.ToDecimal(objAdjustment.mBATDLocalConversionRate), arrMatBillAdjustments[i].dLocalGeneralRoundOff, (RoundingType)arrMatBillAdjustments[i].iLocalRoundingType, arrMatBillAdjustments[i].iLocalNoOfDecimals));
                                    objAdjustment.mLocalExchangeDiff = 0;
                                }
                                else
                                {
                                    objAdjustment.mAAIDLocalCurrency = 0;
                                    objAdjustment.mLocalExchangeDiff = 0;
                                }
                                objAdjustment.iFlag = AdjustmentFlag.VatTaxDiscount;
                                objAdjustment.iCurrencyId = bMaintainInInvoiceCurrency == true ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                                lstBillAdjustments.Add(objAdjustment);
                            }
                            else if (arrMatBillAdjustments[i].mAAdIDBaseCurrency > 0 && objAdjustment.dDiscountAmount != 0)
                            {
                                objAdjustment.MaintainInInviceCurrency = bMaintainInInvoiceCurrency;
                                objAdjustment.mBAIDConversionRate = objAdjustment.mBATDConversionRate;
                                objAdjustment.mBAIDLocalConversionRate = objAdjustment.mBATDLocalConversionRate;
                                objAdjustment.mAAdIDBaseCurrency = objAdjustment.dDiscountAmount;
                                objAdjustment.mAAdIDInvoiceCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objAdjustment.mAAdIDBaseCurrency) / Convert.ToDecimal(objAdjustment.mBATDConversionRate)
                                    , arrMatBillAdjustments[i].dGeneralRoundOff, (RoundingType)arrMatBillAdjustments[i].iRoundingType, arrMatBillAdjustments[i].iNoOfDecimals));
                                objAdjustment.mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objAdjustment.mAAdIDBaseCurrency) / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                objAdjustment.mExchangeDifference = 0;
                                // Unlike the installment branch, local amounts here are left as
                                // the constructor set them when local currency is not in use.
                                if (bUseLocalCurrency)
                                {
                                    if (m_iFATagId > 0)
                                    {
                                        objAdjustment.mAAdIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(objAdjustment.mAAdIDInvoiceCurrency) * Convert.ToDecimal(objAdjustment.mBATDLocalConversionRate), arrMatBillAdjustments[i].dLocalGeneralRoundOff, (RoundingType)arrMatBillAdjustments[i].iLocalRoundingType, arrMatBillAdjustments[i].iLocalNoOfDecimals));
                                        objAdjustment.mLocalExchangeDiff = 0;
                                    }
                                }
                                objAdjustment.dDiscountAmount = 0;
                                objAdjustment.iFlag = AdjustmentFlag.VatTaxDiscount;
                                objAdjustment.iCurrencyId = bMaintainInInvoiceCurrency == true ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                                lstBillAdjustments.Add(objAdjustment);
                            }
                        }
                    }
                }

                // The totals accumulated in the branches above are discarded. Both outputs are set
                // from the adjusted-amount fields in transaction and base currency.
                m_dAmount = 0;
                m_dBaseAmount = 0;
                m_arrAdjustedBills = lstBillAdjustments.ToArray();
                m_dAmount = Convert.ToDecimal(txtblkAmountadjustedTranCurr);
                m_dBaseAmount = Convert.ToDecimal(txtblkAmountadjusted);
                // The sign is forced only when breakup rows exist. For example, -250 with
                // m_bPositiveAmount true becomes 250, and with it false becomes -250.
                if (m_arrBreakupByTag != null && m_arrBreakupByTag.Length != 0)
                {
                    m_dAmount = Math.Abs(m_dAmount) * (m_bPositiveAmount == true ? 1 : -1);
                    m_dBaseAmount = Math.Abs(m_dBaseAmount) * (m_bPositiveAmount == true ? 1 : -1);
                }
                // An empty result is only logged, to a file whose name includes the current date
                // and time text. The empty array is still stored.
                if (m_arrAdjustedBills == null || m_arrAdjustedBills.Length == 0)
                {
                    FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), "AutoAdjustBillsOnSave:Returned Without Adjusting.");
                }
            }
            catch (Exception e)
            {
                // Any exception is written to the same kind of log file and not rethrown. The
                // caller gets no signal beyond the unchanged or partly changed fields.
                FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), string.Format("OK:Exception:{0}", e.ToString()));

            }
        }


        #endregion AutoAdjust
    }
}
