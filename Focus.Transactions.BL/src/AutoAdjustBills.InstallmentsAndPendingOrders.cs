/*
 * Builds and maintains the instalment schedule and pending-bill list for automatic bill
 * adjustment, working on fields shared across this partial class. GetInstallments copies
 * instalment rows out of m_arrAdjustedReferences into m_arrInstallments. CalculeteInstalments then
 * either re-dates those rows or rebuilds them from the first entry of m_arrBreakupByTag, splitting
 * m_dNewRefAmount into rounded shares. GetBreakupByTag adds adjusted NEW-reference amounts onto
 * the matching breakup entries, and GetPendingOrders prepares m_objBillFilter, loads pending bills
 * and filters them. Each method catches any exception and writes it to a log file instead of
 * rethrowing, so a failure can leave shared fields partly updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.CoreMasters.BL;

namespace Focus.Transactions.BL
{
    public partial class AutoAdjustBills
    {
        #region Calculate Installments

        /// <summary>
        /// Produces m_arrInstallments for the new reference amount: existing rows are re-dated in
        /// place when their spacing differs from the selected frequency, and the whole schedule is
        /// rebuilt when the count or amount no longer matches.
        /// </summary>
        private void CalculeteInstalments()
        {
            try
            {
                // A frequency index of 0 is treated as unset and replaced by 3, the monthly step
                // used below.
                if (RecFrequencySelectedIndex == 0)
                {
                    RecFrequencySelectedIndex = 3;
                }
                Focus.Transactions.DataStructs.BillAdjustment objInstallment;
                decimal dNewRefAmount = 0;
                decimal dInstallment = 0;

                dNewRefAmount = m_dNewRefAmount;
                // Per-instalment share before rounding; Math.Ceiling of a whole count leaves it
                // unchanged. A count of zero throws DivideByZeroException, which the catch logs,
                // leaving m_arrInstallments untouched.
                dInstallment = dNewRefAmount / Convert.ToInt32(Math.Ceiling(Convert.ToDouble(iTotalInstallments)));
                dNewRefAmount = m_dNewRefAmount;

                // The schedule starts on the first breakup entry's due date; an empty
                // m_arrBreakupByTag throws here and the method does nothing else.
                Date Today = new Date(m_arrBreakupByTag[0].dDueDate, CalendarType.Application);

                List<Focus.Transactions.DataStructs.BillAdjustment> arrBillAdjustment = new List<Focus.Transactions.DataStructs.BillAdjustment>();

                int iLength = iTotalInstallments, iCount = 0;

                if (m_arrInstallments != null)
                {
                    // The spacing of the existing schedule is inferred from the gap between its
                    // first two due dates; a single instalment is assumed to be 30 days apart,
                    // which classifies as monthly.
                    int days = 0;
                    if (m_arrInstallments.Length > 1)
                    {
                        Date dtFirstDue = new Date(m_arrInstallments[0].dDueDate, CalendarType.Application);
                        Date dtSecondDue = new Date(m_arrInstallments[1].dDueDate, CalendarType.Application);
                        days = dtSecondDue - dtFirstDue;
                    }
                    else
                    {
                        days = 30;
                    }


                    int iFrequencyType = 0;
                    // A gap of 14 days gives 1 (weekly), 21 days gives 2 because this branch is
                    // tested first, and 30 days gives 3. A gap under 7 days keeps 0, which never
                    // equals the selected index because 0 was replaced above.
                    if (days >= 7 && days <= 14)
                    {
                        iFrequencyType = 1;
                    }
                    else if (days >= 15 && days <= 21)
                    {
                        iFrequencyType = 2;
                    }
                    else if (days >= 21)
                    {
                        iFrequencyType = 3;
                    }

                    // Only the first iLength rows are re-dated, and only when the inferred spacing
                    // differs from the selection and enough rows exist; amounts are not changed.
                    // For example, switching four rows to weekly from a start of the 1st gives the
                    // 1st, 8th, 15th and 22nd.
                    if (iFrequencyType != RecFrequencySelectedIndex && iLength <= m_arrInstallments.Length)
                    {
                        for (iCount = 0; iCount < iLength; iCount++)
                        {
                            m_arrInstallments[iCount].dDueDate = Today.Value;
                            if (RecFrequencySelectedIndex == 1)// weekly
                            {
                                Today = Today.Add(7, DateAdd.Days);
                            }
                            else if (RecFrequencySelectedIndex == 2)//Fortnight
                            {
                                // The fortnightly step adds 15 days, not 14.
                                Today = Today.Add(15, DateAdd.Days);
                            }
                            else if (RecFrequencySelectedIndex == 3)//monthly
                            {
                                Today = Today.Add(1, DateAdd.Months);
                            }
                            else
                            {
                                // Any index other than 1, 2 or 3 steps one year.
                                Today = Today.Add(1, DateAdd.Years);
                            }
                        }
                    }
                }
                decimal dAmount = 0;
                if (m_arrInstallments != null)
                {
                    // The loop overwrites dAmount on every pass, so it ends holding the last
                    // instalment's mAAIDBaseCurrency.
                    for (int i = 0; i < m_arrInstallments.Length; i++)
                    {
                        dAmount = m_arrInstallments[i].mAAIDBaseCurrency;
                    }
                }
                // The rebuild runs when no schedule exists, the count has changed, or the last
                // row's amount differs from the new reference amount.
                if (m_arrInstallments == null || Convert.ToInt32(iTotalInstallments) != m_arrInstallments.Length || dAmount != dNewRefAmount)
                {
                    // The schedule restarts from the first tag's due date, so every instalment is
                    // rebuilt even if the loop above re-dated existing instalments.
                    Today = new Date(m_arrBreakupByTag[0].dDueDate, CalendarType.Application);
                    for (iCount = 0; iCount < iLength; iCount++)
                    {
                        objInstallment = new Focus.Transactions.DataStructs.BillAdjustment();
                        objInstallment.sReference = "";
                        objInstallment.iBodyId = 0;
                        objInstallment.iRefType = (byte)0;
                        objInstallment.iRef = m_arrBreakupByTag[0].iRef;
                        objInstallment.iCurrencyId = m_arrBreakupByTag[0].iCurrencyId;

                        // Every row except the last gets the rounded share, and the last takes the
                        // remainder, so the rows add up to the full amount. For example, 100 over
                        // 3 rounded to 33.33 gives 33.33, 33.33 and 33.34.
                        if (iCount < Convert.ToInt32(iTotalInstallments) - 1)
                        {
                            objInstallment.mBATDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInstallment, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                            // Bill-currency amount is the rounded base share divided by the first
                            // breakup entry's conversion rate; a zero rate throws and is logged.
                            objInstallment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInstallment, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals)) / Convert.ToDecimal(m_arrBreakupByTag[0].mBAIDConversionRate);
                            dNewRefAmount = dNewRefAmount - Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInstallment, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                        }
                        else
                        {
                            objInstallment.mBATDBaseCurrency = dNewRefAmount;
                            objInstallment.mBATDBillCurrency = dNewRefAmount / Convert.ToDecimal(m_arrBreakupByTag[0].mBAIDConversionRate);
                            dNewRefAmount = 0;
                        }
                        objInstallment.dDueDate = Today.Value;
                        objInstallment.iTag = m_arrBreakupByTag[0].iTag;
                        objInstallment.iAccount = m_arrBreakupByTag[0].iAccount;
                        objInstallment.iProduct = m_arrBreakupByTag[0].iProduct;
                        objInstallment.iCode = m_arrBreakupByTag[0].iCode;
                        objInstallment.mBATDConversionRate = Convert.ToDecimal(m_arrBreakupByTag[0].mBAIDConversionRate);
                        objInstallment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;

                        objInstallment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                        // Local amount is the bill-currency amount times the local exchange rate,
                        // rounded with the local currency's own round-off, rounding type and
                        // decimal settings.
                        objInstallment.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objInstallment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));

                        objInstallment.sNarration = "";
                        arrBillAdjustment.Add(objInstallment);
                        // The date advances after each row, so the first row keeps the start date.
                        if (RecFrequencySelectedIndex == 1)// weekly
                        {
                            Today = Today.Add(7, DateAdd.Days);
                        }
                        else if (RecFrequencySelectedIndex == 2)//Fortnight
                        {
                            Today = Today.Add(15, DateAdd.Days);
                        }
                        else if (RecFrequencySelectedIndex == 3)//monthly
                        {
                            Today = Today.Add(1, DateAdd.Months);
                        }
                        else
                        {
                            Today = Today.Add(1, DateAdd.Years);
                        }
                    }
                    // If nothing was built, the previous schedule is kept.
                    if (arrBillAdjustment.ToArray().Length != 0)
                    {
                        m_arrInstallments = arrBillAdjustment.ToArray();
                    }
                }            
            }
            catch (Exception exc)
            {
                // The log file name includes the current time; the exception is swallowed, so any
                // re-dating done before the failure stays in place.
                Focus.Common.DataStructs.FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), string.Format(("CalculeteInstalments:Exception:{0}"), exc.ToString()));
            }

        }

        #endregion

        #region GetPendingOrders

        /// <summary>
        /// Configures m_objBillFilter, loads pending bills through objVoucherPopups and filters
        /// them. If that leaves m_lstPendingBills empty, it flips AdjustBillsSelectedIndex once and
        /// filters again.
        /// </summary>
        private void GetPendingOrders()
        {
            try
            {
                // The sign of dAmount in the filter follows m_bPositiveAmount: 1 when positive,
                // otherwise -1.
                if (m_bPositiveAmount)
                    m_objBillFilter.dAmount = 1;
                else
                    m_objBillFilter.dAmount = -1;

                m_objBillFilter.iShowBills = 0;
                m_objBillFilter.bPendingInvoice = true;
                m_objBillFilter.bMaintainInInvoiceCurrency = bMaintainInInvoiceCurrency;
                // When both master type ids are zero, the tag on every breakup filter is cleared.
                // iMasterTypeId is reset only inside the loop, so it keeps its value when
                // BreakUpFilter is null or empty.
                if (m_iAgainstRefMasterTypeId == 0 && m_iNewRefMasterTypeId == 0)
                {
                    if (m_objBillFilter.BreakUpFilter != null)
                    for (int iCount = 0; iCount <= m_objBillFilter.BreakUpFilter.Length - 1; iCount++)
                    {
                        m_objBillFilter.BreakUpFilter[iCount].iTag = 0;
                        m_objBillFilter.iMasterTypeId = 0;
                    }
                }
                else
                {
                    m_objBillFilter.iMasterTypeId = m_iAgainstRefMasterTypeId;
                }
                objVoucherPopups.m_bBillBaseInfo = m_bBillBaseInfo;
                m_arrPendingBills = objVoucherPopups.LoadBillAdjustments(m_objBillFilter, m_iCompanyId, m_iLoginId);
                FilterPendingOrders();

                // This fallback runs only when bills were loaded but filtering left none in
                // m_lstPendingBills.
                if (m_arrPendingBills != null && m_arrPendingBills.Length > 0 && m_lstPendingBills.Count == 0)
                {
                    bChangeIndex = true;
                    iChangeIndexCount++;
                    // Starting from 0, the counter reaches 1 and passes, then is raised to 2. A
                    // later call lifts it to at least 3 and skips the toggle, so the switch
                    // happens at most once while the counter is not lowered.
                    if (bChangeIndex && iChangeIndexCount <= 1)
                    {
                        iChangeIndexCount++;
                        // Flips 0 to 1 and any other value to 0.
                        AdjustBillsSelectedIndex = System.Convert.ToInt16(AdjustBillsSelectedIndex) == 0 ? 1 : 0;
                        if (AdjustBillsSelectedIndex == 0 || AdjustBillsSelectedIndex == 1)
                        {
                            FilterPendingOrders();
                        }

                    }
                }
            }
            catch (Exception exc)
            {
                Focus.Common.DataStructs.FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), string.Format(("GetPendingOrders:Exception:{0}"), exc.ToString()));
            }

        }
        #endregion

        #region GetBreakupByTag

        /// <summary>
        /// Adds the amounts of adjusted NEW references onto m_arrBreakupByTag. Amounts are added to
        /// the existing values, so each call adds them again.
        /// </summary>
        private void GetBreakupByTag()
        {
            try
            {
                Date dt = new Date();
                dt.GetToday(CalendarType.Application);
                if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length != 0)
                {
                    for (int iPendingReference = 0; iPendingReference < m_arrAdjustedReferences.Length; iPendingReference++)
                    {
                        // Null entries and non-NEW references are skipped. Each remaining
                        // reference goes to the first breakup entry with the same tag, so several
                        // references sharing a tag all add to that one entry. A reference whose
                        // tag matches no entry is ignored.
                        if (m_arrAdjustedReferences[iPendingReference] != null && m_arrAdjustedReferences[iPendingReference].iRefType == (int)eReferenceTypes.NEW)
                        {
                            for (int iBreakupByTag = 0; iBreakupByTag < m_arrBreakupByTag.Length; iBreakupByTag++)
                            {
                                if (m_arrBreakupByTag[iBreakupByTag].iTag == m_arrAdjustedReferences[iPendingReference].iTag)
                                {
                                    m_arrBreakupByTag[iBreakupByTag].mAAdIDBaseCurrency = m_arrBreakupByTag[iBreakupByTag].mAAdIDBaseCurrency + m_arrAdjustedReferences[iPendingReference].mAAdIDBaseCurrency;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Focus.Common.DataStructs.FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), string.Format(("GetBreakupByTag:Exception:{0}"), exc.ToString()));
            }
        }

        #endregion

        #region GetInstallments

        /// <summary>
        /// Rebuilds m_arrInstallments as copies of the adjusted references whose iRefType is 0,
        /// keeping their amounts, dates and narration.
        /// </summary>
        private void GetInstallments()
        {
            try
            {
                Date dtToday = new Date();
                dtToday.GetToday(CalendarType.Application);

                List<Focus.Transactions.DataStructs.BillAdjustment> arrInstallments = new List<Focus.Transactions.DataStructs.BillAdjustment>();

                // Nothing is copied unless there are at least two adjusted references, so a single
                // reference leaves m_arrInstallments unchanged.
                if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length > 1)
                {
                    Focus.Transactions.DataStructs.BillAdjustment objAdjustment;
                    for (int iCount = 0; iCount < m_arrAdjustedReferences.Length; iCount++)
                    {
                        if (m_arrAdjustedReferences[iCount].iRefType == (byte)0)
                        {
                            objAdjustment = new Focus.Transactions.DataStructs.BillAdjustment();
                            objAdjustment.sReference = m_arrAdjustedReferences[iCount].sReference;
                            objAdjustment.iBodyId = m_arrAdjustedReferences[iCount].iBodyId;
                            objAdjustment.iRefType = m_arrAdjustedReferences[iCount].iRefType;
                            objAdjustment.iRef = m_arrAdjustedReferences[iCount].iRef;
                            objAdjustment.mBATDBaseCurrency = m_arrAdjustedReferences[iCount].mBATDBaseCurrency;
                            objAdjustment.dDueDate = m_arrAdjustedReferences[iCount].dDueDate;
                            objAdjustment.iTag = m_arrAdjustedReferences[iCount].iTag;
                            objAdjustment.iAccount = m_arrAdjustedReferences[iCount].iAccount;
                            objAdjustment.iProduct = m_arrAdjustedReferences[iCount].iProduct;
                            objAdjustment.iCode = m_arrAdjustedReferences[iCount].iCode;
                            objAdjustment.mBATDConversionRate = m_arrAdjustedReferences[iCount].mBATDConversionRate;
                            objAdjustment.mBATDBillCurrency = m_arrAdjustedReferences[iCount].mBATDBillCurrency;
                            // The local currency id and conversion rate come from the current
                            // m_LocalCurrency, while the local amount on the next lines is copied
                            // from the reference as stored.
                            objAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                            objAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                            objAdjustment.mBATDLocalCurrency = m_arrAdjustedReferences[iCount].mBATDLocalCurrency;
                            // mAAIDBaseCurrency is carried over because CalculeteInstalments
                            // compares the last row's value with the new reference amount to
                            // decide whether to rebuild.
                            objAdjustment.mAAIDBaseCurrency = m_arrAdjustedReferences[iCount].mAAIDBaseCurrency;
                            objAdjustment.sNarration = m_arrAdjustedReferences[iCount].sNarration;
                            objAdjustment.NegetiveAmount = m_arrAdjustedReferences[iCount].NegetiveAmount;

                            arrInstallments.Add(objAdjustment);
                        }
                    }
                }
                // When no row has iRefType 0, the earlier m_arrInstallments is kept.
                if (arrInstallments.ToArray().Length != 0)
                {
                    m_arrInstallments = arrInstallments.ToArray();
                }
            }
            catch (Exception exc)
            {
                // Any failure is logged and swallowed, so m_arrInstallments is only replaced after
                // every copy succeeds.
                Focus.Common.DataStructs.FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), string.Format(("GetInstallments:Exception:{0}"), exc.ToString()));
            }

        }

        #endregion
    }
}
