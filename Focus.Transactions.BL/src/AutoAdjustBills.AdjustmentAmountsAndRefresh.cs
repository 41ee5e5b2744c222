/*
 * Works out how much of a voucher's tag breakup is to be adjusted against bills. It picks the AR
 * or AP tag and the reference master types from company preferences, then rebuilds the on-screen
 * adjusted and still-to-adjust totals. RefreshScreenData drives the sequence: it sums the breakup
 * rows, reads preferences through AssignARAPTag (which re-runs the sum first because its choices
 * depend on the sign of m_dAmount), checks existing adjustments for a changed tag, loads or clears
 * pending bills, and then fills either tag breakup or installment data. The methods pass values
 * through shared fields rather than parameters: m_dAmount, m_arrBreakupByTag, m_arrPendingBills,
 * m_arrAdjustedReferences and m_objBillFilter are read and rewritten along the way, so calling
 * order matters. CheckForOnlyBaseCurrency, CalculateAdjustmentAmount, AssignARAPTag and
 * RefreshScreenData catch exceptions, log them to an AutoAdjust log file named with the current
 * time, and carry on with whatever state was already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;


namespace Focus.Transactions.BL
{
    public partial class AutoAdjustBills
    {
        #region Private User Defined Methods

        /// <summary>
        /// Sets m_bBaseCurrencyOnly to true when there are no pending bills, or when every pending
        /// bill shares the first bill's currency and that currency is the filter's base currency or
        /// is not positive; otherwise it sets false. With base currency 1: bills [1,1] give true,
        /// [1,1,3] give false at the third bill, [2,2] give false straight away, and [0,0] give
        /// true because a currency of 0 skips the base comparison. If an exception is logged, the
        /// flag keeps the value it had when the failure happened.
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

                int iCurrencyId = m_arrPendingBills[0].iCurrencyId;

                m_bBaseCurrencyOnly = true;

                // Only the first bill is compared with the base currency; the loop below then
                // requires every other bill to match it, so a mix of base and foreign currencies
                // also clears the flag.
                if (m_objBillFilter.iBaseCurrencyId != iCurrencyId && iCurrencyId > 0)
                {
                    m_bBaseCurrencyOnly = false;
                    return;
                }

                for (int iLoop = 0; iLoop < m_arrPendingBills.Length; iLoop++)
                {
                    if (iCurrencyId != m_arrPendingBills[iLoop].iCurrencyId)
                    {
                        m_bBaseCurrencyOnly = false;
                        return;
                    }
                }

                m_bBaseCurrencyOnly = true;

            }
            catch (Exception ex)
            {
                FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), "CheckForOnlyBaseCurrency:Exception:" +
                    ex.ToString());
            }
        }       

        /// <summary>
        /// Sums the breakup rows into m_dAmount (base currency) and a local invoice-currency total,
        /// assigns each row an AR or AP tag, and publishes the rounded, unsigned totals and the
        /// first row's conversion rate to the tb...Value fields. A fresh BreakUpFilter is built per
        /// row and set on m_objBillFilter only after the last step succeeds. An exception,
        /// including reading row 0's rate from an empty m_arrBreakupByTag, is logged and leaves the
        /// previous filter in place.
        /// </summary>
        private void CalculateAdjustmentAmount()
        {
            try
            {
                BreakUpFilter[] arrBreakUpFilter = new BreakUpFilter[m_arrBreakupByTag.Length];
                decimal dInvoiceCurrency;

                dInvoiceCurrency = 0;
                // Reset so that repeated calls, such as the two made during one RefreshScreenData,
                // don't accumulate.
                m_dAmount = 0;

                for (int iLoop = 0; iLoop < m_arrBreakupByTag.Length; iLoop++)
                {
                    arrBreakUpFilter[iLoop] = new BreakUpFilter();

                    // A row with no stored base amount gets it from invoice amount times
                    // conversion rate. Together, the four branches add any non-zero invoice amount
                    // whatever m_bPositiveAmount is, and a zero row adds nothing. For example,
                    // invoice 50 at rate 2.5 adds 125 to m_dAmount and 50 to the invoice total.
                    if (m_arrBreakupByTag[iLoop].mBATDBaseCurrency == 0)
                    {
                        if (!m_bPositiveAmount && m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency > 0)
                        {
                            m_dAmount += m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency * m_arrBreakupByTag[iLoop].mBAIDConversionRate;
                            dInvoiceCurrency += m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency;
                        }
                        else if (!m_bPositiveAmount && m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency < 0)
                        {
                            m_dAmount += m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency * m_arrBreakupByTag[iLoop].mBAIDConversionRate;
                            dInvoiceCurrency += m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency;
                        }
                        else if (m_bPositiveAmount && m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency < 0)
                        {
                            m_dAmount += m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency * m_arrBreakupByTag[iLoop].mBAIDConversionRate;
                            dInvoiceCurrency += m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency;
                        }
                        else if (m_bPositiveAmount && m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency > 0)
                        {
                            m_dAmount += m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency * m_arrBreakupByTag[iLoop].mBAIDConversionRate;
                            dInvoiceCurrency += m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency;
                        }

                        // The derived base amount is written back to the row, so the next call
                        // takes the else branch and uses this stored value instead of recomputing
                        // it.
                        m_arrBreakupByTag[iLoop].mBATDBaseCurrency = m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency * m_arrBreakupByTag[iLoop].mBAIDConversionRate;
                    }
                    else
                    {
                        // Rows that already hold a base amount add it unchanged, along with their
                        // invoice amount; every non-zero base amount is added and a zero one is
                        // skipped, so its invoice amount is not counted either.
                        if (!m_bPositiveAmount && m_arrBreakupByTag[iLoop].mBATDBaseCurrency > 0)
                        {
                            m_dAmount += m_arrBreakupByTag[iLoop].mBATDBaseCurrency;
                            dInvoiceCurrency += m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency;
                        }
                        else if (!m_bPositiveAmount && m_arrBreakupByTag[iLoop].mBATDBaseCurrency < 0)
                        {
                            m_dAmount += m_arrBreakupByTag[iLoop].mBATDBaseCurrency;
                            dInvoiceCurrency += m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency;
                        }
                        else if (m_bPositiveAmount && m_arrBreakupByTag[iLoop].mBATDBaseCurrency < 0)
                        {
                            m_dAmount += m_arrBreakupByTag[iLoop].mBATDBaseCurrency;
                            dInvoiceCurrency += m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency;
                        }
                        else if (m_bPositiveAmount && m_arrBreakupByTag[iLoop].mBATDBaseCurrency > 0)
                        {
                            m_dAmount += m_arrBreakupByTag[iLoop].mBATDBaseCurrency;
                            dInvoiceCurrency += m_arrBreakupByTag[iLoop].mBAIDInvoiceCurrency;
                        }
                    }

                    // Receivable accounts and invoice vouchers take the AR tag; the tag is copied
                    // both to the new filter row and to the breakup row itself.
                    if (m_iAccountTypes == AccountTypes.ACCTYPE_RECEIVABLE || m_iVTType == VTTYPE.VTTYPE_INVOICE)
                    {
                        arrBreakUpFilter[iLoop].iTag = m_arrBreakupByTag[iLoop].iARTag;
                        m_arrBreakupByTag[iLoop].iTag = m_arrBreakupByTag[iLoop].iARTag;
                    }          
                    else if (m_iAccountTypes == AccountTypes.ACCTYPE_PAYABLE || m_iVTType == VTTYPE.VTTYPE_DEBITBILL)
                    {
                        arrBreakUpFilter[iLoop].iTag = m_arrBreakupByTag[iLoop].iAPTag;
                        m_arrBreakupByTag[iLoop].iTag = m_arrBreakupByTag[iLoop].iAPTag;
                    }
                    else if (m_iAccountTypes == AccountTypes.ACCTYPE_FIN)
                    {
                        // For financial accounts the tag follows the sign of the running m_dAmount
                        // after this row, not the final total, so rows can get different tags. On
                        // a sales voucher with base rows 100 and -150, the first row sees 100 and
                        // gets the AP tag, and the second sees -50 and gets the AR tag. Non-sales
                        // vouchers use the opposite mapping.
                        if (((m_dAmount > 0) && (FConvert.IsItSales((int)m_iVTType))))
                        {
                            arrBreakUpFilter[iLoop].iTag = m_arrBreakupByTag[iLoop].iAPTag;
                            m_arrBreakupByTag[iLoop].iTag = m_arrBreakupByTag[iLoop].iAPTag;
                        }
                        else if (((m_dAmount < 0) && (FConvert.IsItSales((int)m_iVTType))))
                        {
                            arrBreakUpFilter[iLoop].iTag = m_arrBreakupByTag[iLoop].iARTag;
                            m_arrBreakupByTag[iLoop].iTag = m_arrBreakupByTag[iLoop].iARTag;
                        }
                        else if (((m_dAmount > 0) && (!FConvert.IsItSales((int)m_iVTType))))
                        {
                            arrBreakUpFilter[iLoop].iTag = m_arrBreakupByTag[iLoop].iARTag;
                            m_arrBreakupByTag[iLoop].iTag = m_arrBreakupByTag[iLoop].iARTag;
                        }
                        else if (((m_dAmount < 0) && (!FConvert.IsItSales((int)m_iVTType))))
                        {
                            arrBreakUpFilter[iLoop].iTag = m_arrBreakupByTag[iLoop].iAPTag;
                            m_arrBreakupByTag[iLoop].iTag = m_arrBreakupByTag[iLoop].iAPTag;
                        }
                        else
                        {
                            // Reached only when the running total is exactly zero. Because the
                            // debit-note test is a separate if, the net result is the AP tag for a
                            // debit note and the AR tag for any other voucher type.
                            if (m_iVTType == VTTYPE.VTTYPE_CREDITNOTE)
                            {
                                arrBreakUpFilter[iLoop].iTag = m_arrBreakupByTag[iLoop].iARTag;
                                m_arrBreakupByTag[iLoop].iTag = m_arrBreakupByTag[iLoop].iARTag;
                            }
                            if (m_iVTType == VTTYPE.VTTYPE_DEBITNOTE)
                            {
                                arrBreakUpFilter[iLoop].iTag = m_arrBreakupByTag[iLoop].iAPTag;
                                m_arrBreakupByTag[iLoop].iTag = m_arrBreakupByTag[iLoop].iAPTag;
                            }
                            else
                            {
                                arrBreakUpFilter[iLoop].iTag = m_arrBreakupByTag[iLoop].iARTag;
                                m_arrBreakupByTag[iLoop].iTag = m_arrBreakupByTag[iLoop].iARTag;
                            }
                        }
                    }

                    // Account and product are copied for every row whichever tag branch ran; when
                    // no branch matched, the filter row's iTag is left as constructed and the
                    // breakup row keeps its old tag. Every row's iCode is set to the filter's
                    // customer.
                    arrBreakUpFilter[iLoop].iAccount = m_arrBreakupByTag[iLoop].iAccount;
                    arrBreakUpFilter[iLoop].iProduct = m_arrBreakupByTag[iLoop].iProduct;
                    m_arrBreakupByTag[iLoop].iCode = m_objBillFilter.iCustomerId;
                }

                // bMaintainInInvoiceCurrency is assigned in AssignARAPTag, which calls this method
                // before reading preferences, so the value tested here is the one stored by the
                // previous AssignARAPTag call. When it is false, the transaction-currency total
                // simply mirrors the base total.
                if(bMaintainInInvoiceCurrency==false)
                {
                    dInvoiceCurrency = m_dAmount;
                }

                // Totals are shown unsigned and rounded with each currency's settings: the base
                // amount with the default currency and the invoice total with the transaction
                // currency. The displayed rate comes from the first breakup row only and is
                // rounded with the default currency's settings.
                tbAmountToAdjustInBaseCurrencyValue = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_dAmount), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (Focus.Common.DataStructs.RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                tbAmtToAdjInTransCurrencyValue = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(dInvoiceCurrency), m_TransactionCurrency.GeneralRoundOff, (Focus.Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                tbConversionRateValue = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_arrBreakupByTag[0].mBAIDConversionRate), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (Focus.Common.DataStructs.RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));

                m_objBillFilter.BreakUpFilter = arrBreakUpFilter;

            }
            catch (Exception ex)
            {
                FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), "CalculateAdjustmentAmount:Exception:" +
                   ex.ToString());
            }
        }

        /// <summary>
        /// Recomputes the adjustment amount, then reads from company preferences the master type
        /// used for against and new references and whether amounts are kept in invoice currency,
        /// resolving each master type to its table name. Each branch assigns both master type ids
        /// from the same preference key. Returns false only when the new-reference id is positive,
        /// the reference type is master tag group and m_strNewRefTagName is still null; a logged
        /// exception still yields true.
        /// </summary>
        private bool AssignARAPTag(int iCompanyId)
        {
            CalculateAdjustmentAmount();

            try 
            {
                // For financial accounts the branch depends on the sign of m_dAmount from the call
                // above together with whether the voucher type is a sales type. A zero amount
                // matches neither branch and leaves the ids and the flag unchanged.
                if (m_iAccountTypes == AccountTypes.ACCTYPE_FIN)
                {
                    //sales
                    if (((m_dAmount>0)&&(FConvert.IsItSales((int)m_iVTType)))||((m_dAmount<0) && (!FConvert.IsItSales((int)m_iVTType))))
                    {
                        //sales invoice
                        if ((m_iVTType == VTTYPE.VTTYPE_CREDITBILL) || ( m_iVTType == VTTYPE.VTTYPE_INVOICE))
                        {
                            // In the first branch only credit bills and invoices use the same
                            // preference keys as the receivable branch below, and all other types
                            // use the payable keys; the second branch mirrors this for purchase
                            // invoices and debit bills.
                            m_iAgainstRefMasterTypeId = objVoucherPopups.GetPreferenceValue(3, 0, ref objDb, iYearId, iCompanyId);
                            m_iNewRefMasterTypeId = objVoucherPopups.GetPreferenceValue(3, 0, ref objDb, iYearId, iCompanyId);
                            bMaintainInInvoiceCurrency = Convert.ToBoolean(objVoucherPopups.GetPreferenceValue(3, 11, ref objDb, iYearId, iCompanyId));
                        }
                        else
                        {
                            m_iAgainstRefMasterTypeId = objVoucherPopups.GetPreferenceValue(3, 3, ref objDb, iYearId, iCompanyId);
                            m_iNewRefMasterTypeId = objVoucherPopups.GetPreferenceValue(3, 3, ref objDb, iYearId, iCompanyId);
                            bMaintainInInvoiceCurrency = Convert.ToBoolean(objVoucherPopups.GetPreferenceValue(3, 12, ref objDb, iYearId, iCompanyId));
                        }

                    }
                    else if (((m_dAmount < 0) && (FConvert.IsItSales((int)m_iVTType))) || ((m_dAmount > 0) && (!(FConvert.IsItSales((int)m_iVTType)))))
                    {
                        if ((m_iVTType == VTTYPE.VTTYPE_PURCHASEINVOICE)||(m_iVTType== VTTYPE.VTTYPE_DEBITBILL))
                        {
                            m_iAgainstRefMasterTypeId = objVoucherPopups.GetPreferenceValue(3, 3, ref objDb, iYearId, iCompanyId);
                            m_iNewRefMasterTypeId = objVoucherPopups.GetPreferenceValue(3, 3, ref objDb, iYearId, iCompanyId);
                            bMaintainInInvoiceCurrency = Convert.ToBoolean(objVoucherPopups.GetPreferenceValue(3, 12, ref objDb, iYearId, iCompanyId));
                        }
                        else
                        {
                            m_iAgainstRefMasterTypeId = objVoucherPopups.GetPreferenceValue(3, 0, ref objDb, iYearId, iCompanyId);
                            m_iNewRefMasterTypeId = objVoucherPopups.GetPreferenceValue(3, 0, ref objDb, iYearId, iCompanyId);
                            bMaintainInInvoiceCurrency = Convert.ToBoolean(objVoucherPopups.GetPreferenceValue(3, 11, ref objDb, iYearId, iCompanyId));
                        }
                    }
                }
                else if (m_iAccountTypes == AccountTypes.ACCTYPE_RECEIVABLE || m_iVTType == VTTYPE.VTTYPE_INVOICE)
                {
                    // The first test wins when account type and voucher type point different ways;
                    // for example, a payable account on an invoice voucher takes the receivable
                    // preferences.
                    m_iAgainstRefMasterTypeId = objVoucherPopups.GetPreferenceValue(3, 0, ref objDb, iYearId, iCompanyId);
                    m_iNewRefMasterTypeId = objVoucherPopups.GetPreferenceValue(3, 0, ref objDb, iYearId, iCompanyId);
                    bMaintainInInvoiceCurrency = Convert.ToBoolean(objVoucherPopups.GetPreferenceValue(3, 11, ref objDb, iYearId, iCompanyId));
                }
                else if (m_iAccountTypes == AccountTypes.ACCTYPE_PAYABLE || m_iVTType == VTTYPE.VTTYPE_DEBITBILL)
                {
                    m_iAgainstRefMasterTypeId = objVoucherPopups.GetPreferenceValue(3, 3, ref objDb, iYearId, iCompanyId);
                    m_iNewRefMasterTypeId = objVoucherPopups.GetPreferenceValue(3, 3, ref objDb, iYearId, iCompanyId);
                    bMaintainInInvoiceCurrency = Convert.ToBoolean(objVoucherPopups.GetPreferenceValue(3, 12, ref objDb, iYearId, iCompanyId));
                }

                // Table names are looked up only when a new-reference master type was found;
                // otherwise both names keep their previous values.
                if (m_iNewRefMasterTypeId > 0)
                {
                    if (m_iNewRefMasterTypeId > 0)
                    {
                        m_strNewRefTagName = objVoucherPopups.GetMasterTableName(ref objDb, m_iNewRefMasterTypeId, m_iCompanyId);
                    }

                    if (m_iAgainstRefMasterTypeId > 0)
                    {
                        m_strAgainstRefTagName = objVoucherPopups.GetMasterTableName(ref objDb, m_iAgainstRefMasterTypeId, m_iCompanyId);
                    }

                    // A master-tag-group adjustment cannot go on without the new-reference table
                    // name, so RefreshScreenData stops on this false.
                    if (m_objReferenceType == ReferenceType.REFTYPE_MASTERTAGGROUP && m_strNewRefTagName == null)
                    {
                        return false;
                    }
                }

                // A new-reference adjustment is switched to tag-group mode when a master type is
                // configured and m_bInvType is set; the change stays in the field for later
                // refreshes.
                if (m_objReferenceType == ReferenceType.REFTYPE_NEWREF)
                {
                    if (m_iAgainstRefMasterTypeId > 0 || m_iNewRefMasterTypeId > 0)
                    {
                        if (m_bInvType)
                        {
                            m_objReferenceType = ReferenceType.REFTYPE_MASTERTAGGROUP;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), "AssignARAPTag:Exception:" +
                    ex.ToString());
            }

            return true;
        }

        /// <summary>
        /// Returns a copy of m_arrAdjustedReferences holding only rows whose iRefType is 5, and
        /// adds each kept row's mAAIDBaseCurrency to m_dAmount as a side effect. A null array
        /// returns an empty list and leaves m_dAmount untouched. Because CalculateAdjustmentAmount
        /// resets m_dAmount, the added amounts last only until its next call.
        /// </summary>
        private List<BillAdjustment> GetRefType5Rows()
        {
            List<BillAdjustment> ArrType5Rows = new List<BillAdjustment>();

            if (m_arrAdjustedReferences == null)
            {
                return ArrType5Rows;
            }

            // Copied into a list so that removing rows doesn't alter m_arrAdjustedReferences.
            ArrType5Rows.AddRange(m_arrAdjustedReferences);

            for (int iLoop = 0; iLoop < ArrType5Rows.Count; iLoop++)
            {
                if (ArrType5Rows[iLoop].iRefType != 5)
                {
                    // Removing shifts later rows down one place, so the index is stepped back to
                    // revisit the same position. For example, types [2,5] remove row 0; the 5 then
                    // becomes row 0 and is kept.
                    ArrType5Rows.RemoveAt(iLoop);
                    iLoop--;
                }
                else
                {
                    m_dAmount += ArrType5Rows[iLoop].mAAIDBaseCurrency;
                }
            }

            return ArrType5Rows;
        }

        /// <summary>
        /// Drops type 2 and type 5 adjustments of the filter's master type when no breakup row
        /// carries a tag other than 0 or -1. Once a row is removed, the index is stepped back so
        /// the following item is still visited.
        /// </summary>
        private void RemoveChangedAgainstRefOnTagChange()
        {
            if (m_arrAdjustedReferences == null) return;

            List<BillAdjustment> lstAdj = new List<BillAdjustment>();
            // Works on a copy; m_arrAdjustedReferences is replaced only at the end.
            lstAdj.AddRange(m_arrAdjustedReferences);

            int iAdjustLoop = 0;
            while (iAdjustLoop < lstAdj.Count)
            {
                if (lstAdj[iAdjustLoop].iRefType == 2 || lstAdj[iAdjustLoop].iRefType == 5)
                {
                    // Adjustments without a positive tag, or when the filter has no breakup, are
                    // always kept.
                    if (lstAdj[iAdjustLoop].iTag > 0 && m_objBillFilter.BreakUpFilter != null)
                    {
                        for (int iLoop = 0; iLoop < m_objBillFilter.BreakUpFilter.Length; iLoop++)
                        {
                            // The distinct count below doesn't depend on iLoop, so this loop only
                            // checks that some breakup row has a non-zero tag. Together, a row is
                            // removed when the breakup tags include -1 and nothing other than 0
                            // and -1: tags [0,-1] remove it, [0,0] never reach the count and keep
                            // it, and [-1,5] count 1 and keep it.
                            if (m_objBillFilter.BreakUpFilter[iLoop].iTag != 0 && lstAdj[iAdjustLoop].iMasterTypeId == m_objBillFilter.iMasterTypeId)
                            {
                                
                                if (m_objBillFilter.BreakUpFilter.Where(p => p.iTag != -1 && p.iTag != 0).Select(i => i.iTag).Distinct().Count() == 0)
                                {
                                    lstAdj.RemoveAt(iAdjustLoop);
                                    iAdjustLoop--;
                                    // Leaving the inner loop is needed because lstAdj[iAdjustLoop]
                                    // now refers to a different row.
                                    break;
                                }
                            }
                        }
                    }
                }

                iAdjustLoop ++;
            }

            // A new array is assigned even when nothing was removed.
            m_arrAdjustedReferences = lstAdj.ToArray();
        }

        /// <summary>
        /// Sets m_bTagChanged when an adjustment with iRefType of 1 or less, a positive iRef, a
        /// non-zero dPreviousAdjustedAmount and a positive tag finds no breakup row with that tag
        /// or with tag 0. This method only ever sets the flag to true, so a value left from an
        /// earlier call stays set. An adjustment tagged 7 against breakup tags [3,4] sets the flag;
        /// [3,0] or [7,4] do not.
        /// </summary>
        private void CheckAdjustementsOnTagChanged()
        {
            if (m_arrAdjustedReferences == null)
            {
                return;
            }

            List<BillAdjustment> lstAdj = new List<BillAdjustment>();
            lstAdj.AddRange(m_arrAdjustedReferences);

            for (int iLoop = 0; iLoop < lstAdj.Count; iLoop++)
			{
                if (lstAdj[iLoop].iRefType <= 1)
                {
                    if ((lstAdj[iLoop].iRef > 0) && (lstAdj[iLoop].dPreviousAdjustedAmount != 0) && (lstAdj[iLoop].iTag > 0) && (m_arrBreakupByTag != null))
                    {
                        if (m_arrBreakupByTag.Where(p => p.iTag == lstAdj[iLoop].iTag || p.iTag == 0).Select(i => i.iTag).Distinct().Count() == 0)
                        {
                            m_bTagChanged = true;
                            break;
                        }
                    }
                }                
            }

             // The list is an unmodified copy, so this only replaces the array with one holding
             // the same rows.
             m_arrAdjustedReferences = lstAdj.ToArray();
        }

        /// <summary>
        /// Refreshes the adjustment data and determines whether there is a tag change.
        /// </summary>
        private bool RefreshScreenData(CallingType CallingType, int iCompanyId)
        {
            try
            {
                // The amount is computed here and again inside AssignARAPTag, both times before
                // preferences are read, so a bMaintainInInvoiceCurrency change made by this
                // refresh reaches the totals only on the next refresh.
                CalculateAdjustmentAmount();

                if (!AssignARAPTag(iCompanyId))
                {
                    return false;
                }

                FormBreakupByTagData(m_arrBreakupByTag);

                GetAdjustedAmountAgainstNewRef();
                CheckAdjustementsOnTagChanged();

                // A changed tag stops the refresh before pending bills are loaded; the flag is not
                // cleared here.
                if (m_bTagChanged)
                {
                    return false;
                }
                
                // Only CALLCK loads pending orders. Any other calling type starts with an empty
                // pending list and a null array, which makes CheckForOnlyBaseCurrency report base
                // currency only and the pending-bill sums below return 0.
                if( CallingType == CallingType.CALLTYPE_CALLCK )
                {
                    GetPendingOrders();
                }
                else
                {
                    m_lstPendingBills = new List<BillAdjustment>();
                    m_arrPendingBills = null;
                }

                CheckForOnlyBaseCurrency();
            
                // All  over Remove Against refs when tag changed
                RemoveChangedAgainstRefOnTagChange();
                
                // Assign to mem variable
                ClaculateNewReferenceAmount();

                // For CALLCK the new-reference amounts are taken as unsigned values from
                // tbNewRefAmountAdjValue and its transaction-currency counterpart.
                if(CallingType == CallingType.CALLTYPE_CALLCK)
                {
                    m_dNewRefAmount = Math.Abs(tbNewRefAmountAdjValue);
                    m_dNewRefAmountTranCurr = Math.Abs(tbNewRefAmountAdjValueTranCurr);
                }

                // Change in AdjustBy ComboBox is reflected only when new ref confirmed.
                // so it will recalled once.
                if( bChangeIndex && iChangeIndexCount <= 1 )
                {
                    // The AdjustBy index flips between 0 and 1 and the whole refresh runs again.
                    // bChangeIndex is cleared first, so the nested call skips this branch unless
                    // something it calls sets the flag again. This outer call then returns false
                    // whatever the nested call returned, and iChangeIndexCount is not changed
                    // here.
                    AdjustBillsSelectedIndex = (AdjustBillsSelectedIndex == 0) ? 1 : 0;

                    bChangeIndex = false;
                    RefreshScreenData(CallingType, iCompanyId);
                    return false;
                }

                // If the branch below throws, these totals stay at 0 because the exception skips
                // their recalculation.
                txtblkAmountadjusted = 0;
                txtblkAmountadjustedTranCurr = 0;
                txtblkAmounttobeadjust = 0;
                txtblkAmounttobeadjustTranCurr = 0;

                // if adjusted by tag
                if (m_objReferenceType == ReferenceType.REFTYPE_MASTERTAGGROUP)
                {
                    // Tag mode loads the breakup by tag and checks each pending bill's adjustment
                    // against it; after a non-CALLCK call the list is empty and nothing is
                    // checked.
                    GetBreakupByTag();

                    for (int iLoop = 0; iLoop < m_lstPendingBills.Count; iLoop++)
                    {
                        CheckAdjustmentAmountWithBreakupAmount(iLoop);
                    }
                }
                else if (m_objReferenceType == ReferenceType.REFTYPE_INSTALLMENT)
                {
                    // Installment mode recomputes the schedule when exactly one reference is
                    // adjusted or no installments were loaded; otherwise it keeps the loaded
                    // installments and infers the frequency from their spacing.
                    GetInstallments();

                    // Calculate minimum no of installments
                    CalculateMinimumNoofInstallments();

                    // SETS UP INSTALLMENTS
                    if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length == 1)
                    {
                        CalculeteInstalments();
                    }
                    else if (m_arrInstallments == null)
                    {
                        CalculeteInstalments();
                    }
                    else
                    {
                        int dDueDate = 0;
                        // The spacing is the difference between the second and the first
                        // installment's due date; a single installment is treated as spaced 30
                        // apart.
                        if (m_arrInstallments.Length > 1)
                        {
                            Date objDate = new Date(m_arrInstallments[0].dDueDate, CalendarType.CALENDTYPE_GREGORIAN);
                            Date objDate1 = new Date(m_arrInstallments[1].dDueDate, CalendarType.CALENDTYPE_GREGORIAN);

                            Date objEnteredInvDate = new Date(m_arrInstallments[0].dDueDate, CalendarType.CALENDTYPE_GREGORIAN);
                            dDueDate = objDate1 - objEnteredInvDate;
                        }
                        else
                        {
                            dDueDate = 30;

                        }

                        // Spacing 7 to 14 selects index 1, 15 to 21 selects index 2, and 22 or
                        // more selects index 3 (21 is caught by the earlier range); below 7 the
                        // index is left unchanged. Due dates 10 apart give 1, and 30 apart give 3.
                        if (dDueDate >= 7 && dDueDate <= 14)
                        {
                            RecFrequencySelectedIndex = 1;
                        }
                        else if (dDueDate >= 15 && dDueDate <= 21)
                        {
                            RecFrequencySelectedIndex = 2;
                        }
                        else if (dDueDate >= 21)
                        {
                            RecFrequencySelectedIndex = 3;
                        }
                        
                        // The minimum becomes the number of existing installments, replacing the
                        // value just read by CalculateMinimumNoofInstallments.
                        iMinimumInstallments = m_arrInstallments.Length;
                    }
                }

                // The adjusted total is the bills' adjusted amounts plus the new-reference and
                // on-account amounts, rounded to the default currency; the same on-account amount
                // is added to the transaction-currency total.
                txtblkAmountadjusted = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(GetAdjustmentsmAAIDBaseCurrency() + m_dNewRefAmount + m_dOnAccountAmount, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                txtblkAmountadjustedTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(GetAdjustmentsmAAIDTranCurrency() + m_dNewRefAmountTranCurr + m_dOnAccountAmount, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

                // Pending tobe adjusted amount calculation
                txtblkAmounttobeadjust = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(tbAmountToAdjustInBaseCurrencyValue - txtblkAmountadjusted, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                // The remainder is the amount to adjust minus the adjusted total in each currency.
                // To adjust 1000 with bills 600, new reference 300 and on-account 0 gives adjusted
                // 900 and 100 still to adjust.
                txtblkAmounttobeadjustTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(tbAmtToAdjInTransCurrencyValue - txtblkAmountadjustedTranCurr, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

                // When the new reference exceeds m_dAmount and the remainder is negative, the new
                // reference is dropped, the adjusted totals are zeroed even if bills carry
                // amounts, and the remainders become m_dAmount and m_dTransactionCurrencyAmount as
                // they stand, signs included. With m_dAmount 500, a new reference of 800 and no
                // bills, the remainder is 500 - 800 = -300, so it resets to 500 and the new
                // reference becomes 0.
                if (txtblkAmounttobeadjust < 0 && m_dNewRefAmount > m_dAmount)
                {
                    {
                        txtblkAmounttobeadjust = m_dAmount;
                        txtblkAmounttobeadjustTranCurr = m_dTransactionCurrencyAmount;
                        m_dNewRefAmount = 0;
                        m_dNewRefAmountTranCurr = 0;

                        txtblkAmountadjustedTranCurr = 0;
                        txtblkAmountadjusted = 0;
                    }
                }

                // Recalculate when exhange rate changes only
                ReCalculateOnExchangeRateChange();

            }
            catch (Exception ex)
            {
                FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), "RefreshScreenData:Exception:" +
                   ex.ToString());
            }

            // Reaching the end, or failing with a logged exception, returns true; false comes only
            // from the early exits above.
            return true;
        }

        /// <summary>
        /// When m_bExchRateChanged is set, every selected pending bill is deselected and reselected
        /// through CheckedChanged so its adjustment is worked out again. The flag is not cleared
        /// here, so each refresh repeats this while it stays set.
        /// </summary>
        private void ReCalculateOnExchangeRateChange()
        {
            if (!m_bExchRateChanged)
            {
                return;
            }

            for (int iRow = 0; iRow < m_arrPendingBills.Length; iRow++)
            {
                if (m_arrPendingBills[iRow].Select)
                {
                    CheckedChanged("colSelect", iRow, false);
                    CheckedChanged("colSelect", iRow, true);
                }
            }
        }

        /// <summary>
        /// Sums mAAIDBaseCurrency over all pending bills, giving 0 when the array is null;
        /// RefreshScreenData uses it for the adjusted base total.
        /// </summary>
        private decimal GetAdjustmentsmAAIDBaseCurrency()
        {
            decimal dReturnValue = 0;

            if (m_arrPendingBills != null)
            {
                for (int iLoop = 0; iLoop < m_arrPendingBills.Length; iLoop++)
                {
                    dReturnValue += m_arrPendingBills[iLoop].mAAIDBaseCurrency;
                }
            }

            return dReturnValue;
        }
        
        /// <summary>
        /// Same as the method above but sums mAAIDInvoiceCurrency, which feeds the
        /// transaction-currency adjusted total.
        /// </summary>
        private decimal GetAdjustmentsmAAIDTranCurrency()
        {
            decimal dReturnValue = 0;

            if (m_arrPendingBills != null)
            {
                for (int iLoop = 0; iLoop < m_arrPendingBills.Length; iLoop++)
                {
                    dReturnValue += m_arrPendingBills[iLoop].mAAIDInvoiceCurrency;
                }
            }

            return dReturnValue;
        }

        /// <summary>
        /// Sums mAAdIDBaseCurrency, a different field from mAAIDBaseCurrency despite the similar
        /// name, giving 0 when there are no pending bills.
        /// </summary>
        private decimal GetAdjustmentsmAAdIDBaseCurrency()
        {
            decimal dReturnValue = 0;

            if (m_arrPendingBills != null)
            {
                for (int iLoop = 0; iLoop < m_arrPendingBills.Length; iLoop++)
                {
                    dReturnValue += m_arrPendingBills[iLoop].mAAdIDBaseCurrency;
                }
            }

            return dReturnValue;
        }

        /// <summary>
        /// Transaction-currency counterpart of the method above, summing mAAdIDInvoiceCurrency,
        /// with 0 for a null array.
        /// </summary>
        private decimal GetAdjustmentsmAAdIDTranCurrency()
        {
            decimal dReturnValue = 0;

            if (m_arrPendingBills != null)
            {
                for (int iLoop = 0; iLoop < m_arrPendingBills.Length; iLoop++)
                {
                    dReturnValue += m_arrPendingBills[iLoop].mAAdIDInvoiceCurrency;
                }
            }

            return dReturnValue;
        }

        /// <summary>
        /// Sums mAAIDBaseCurrency over the installments rather than the pending bills; a null array
        /// gives 0.
        /// </summary>
        private decimal GetInstallmentsmAAIDBaseCurrency()
        {
            decimal dReturnValue = 0;

            if (m_arrInstallments != null)
            {
                for (int iLoop = 0; iLoop < m_arrInstallments.Length; iLoop++)
                {
                    dReturnValue += m_arrInstallments[iLoop].mAAIDBaseCurrency;
                }
            }

            return dReturnValue;
        }

        /// <summary>
        /// Sums the installments' mBATDBaseCurrency values, with 0 for a null array.
        /// </summary>
        private decimal GetInstallmentsmBATDBaseCurrency()
        {
            decimal dReturnValue = 0;

            if (m_arrInstallments != null)
            {
                for (int iLoop = 0; iLoop < m_arrInstallments.Length; iLoop++)
                {
                    dReturnValue += m_arrInstallments[iLoop].mBATDBaseCurrency;
                }
            }

            return dReturnValue;
        }

        /// <summary>
        /// Reads the minimum installment count for the filter's body from objVoucherPopups;
        /// RefreshScreenData overwrites it with the installment count when existing installments
        /// are kept.
        /// </summary>
        private void CalculateMinimumNoofInstallments()
        {
            iMinimumInstallments = objVoucherPopups.CheckMinimumInstallments(m_objBillFilter.iBodyId, m_iCompanyId);
        }

        
        #endregion

    }
}
