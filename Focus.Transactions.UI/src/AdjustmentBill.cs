/*
 * Runs the bill adjustment step for a voucher's tagged breakup lines and keeps the results in
 * fields that the public properties expose after the call. AdjustBill totals the lines. A zero
 * total can end early with only zeroed reference rows. Otherwise it fills a shared BillFilter and
 * hands the lines to a hire-purchase dialog, an interactive adjustment dialog or a server
 * auto-adjust call, depending on the flags and the calling type. On the hire-purchase path three
 * private steps must run in order, because each reads state the one before it writes.
 * CalculateAdjustmentAmount sets line tags and the running m_dAmount. AssignARAPTag reads that
 * amount's sign to load the reference preferences. FormBreakupByTagData uses the tags and the
 * new-reference flags to merge the lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Common;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Focus.TranSettings.DataStructs;
using Transitionals;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    #region AdjustmentBill Class
    /// <summary>
    /// This class will Handle all the function to user Against and New Reference
    /// </summary>
    public class AdjustmentBill
    {

        #region Private Variables

        /// <summary>
        /// Net amount of the adjustment. It is copied from the dialog or server result, or on the
        /// hire-purchase path accumulated by CalculateAdjustmentAmount, whose sign AssignARAPTag
        /// then reads.
        /// </summary>
        private decimal m_dAmount = 0;
        /// <summary>
        /// Second total copied back from the adjustment dialog or the server result and exposed as
        /// dBaseAmount.
        /// </summary>
        private decimal m_dBaseAmount=0;
        /// <summary>
        /// Reference lines produced by the last AdjustBill call: either the zeroed current rows
        /// from the zero-total path or the dialog or server result.
        /// </summary>
        private BillAdjustment[] m_arrAdjustedBills;
        /// <summary>
        /// Set only from the server auto-adjust result; when true, AdjustBill returns false even
        /// though the results were stored.
        /// </summary>
        private bool m_bTagChanged;
        private HPData m_objHPHeader;
        private bool m_bMaintainInInvoiceCurrency;
        private int m_iCurrencyId;
        /// <summary>
        /// Invoice date and time combined into one FDateTime value in AdjustBill and passed to the
        /// filter, the dialogs and the server.
        /// </summary>
        private long m_iInvoiceDate;
        private bool m_bInvType;
        /// <summary>
        /// Master type ids for against and new references, loaded in AssignARAPTag; a stored 0
        /// becomes 1.
        /// </summary>
        private int m_iAgainstRefMasterTypeId;
        private int m_iNewRefMasterTypeId;
        /// <summary>
        /// Read by FormBreakupByTagData. With both flags set, lines of a tag split by account and
        /// product; with one set, by that key alone; with neither, each tag collapses to one line.
        /// </summary>
        private bool m_bAccountNewRef;
        private bool m_bProductNewRef;
        /// <summary>
        /// Against-reference flags, loaded alongside the new-reference flags in AssignARAPTag.
        /// </summary>
        private bool m_bAccountAgainstRef;
        private bool m_bProductAgainstRef;
        /// <summary>
        /// Sign passed to the filter and dialogs. It follows the breakup total's sign, or the
        /// caller's value when that total is zero.
        /// </summary>
        private bool m_bPositiveAmount;
        private int m_iCustomerId;
        /// <summary>
        /// Kept apart from m_bMaintainInInvoiceCurrency. AssignARAPTag sets it only when m_dAmount
        /// is positive; the hire-purchase path reads it to choose the header currency and then
        /// copies it into m_bMaintainInInvoiceCurrency.
        /// </summary>
        private bool bMaintainInInviceCurrency;
        #endregion

        #region Private Properties

        /// <summary>
        /// Shared across the steps: AdjustBill fills customer, dates, currencies and sign, and
        /// CalculateAdjustmentAmount attaches the per-line BreakUpFilter array.
        /// </summary>
        private BillFilter objBillFilter = new BillFilter();
        private AccountTypes m_iAccountTypes;
        private string m_sNarration;
        private VTTYPE m_iVTType;
        #endregion

        #region Public Properties

        /// <summary>
        /// Set only on the hire-purchase path, from the hire-purchase dialog.
        /// </summary>
        public HPData HirePurchase
        {
            get { return m_objHPHeader; }
        }

        public BillAdjustment[] AdjustedBills
        {
            get { return m_arrAdjustedBills; }
            set { m_arrAdjustedBills = value; }
        }
        public decimal dAmount
        {
            get { return m_dAmount; }
        }
        public decimal dBaseAmount
        {
            get { return m_dBaseAmount; }
        }
        /// <summary>
        /// Only the server path assigns the field, so after a dialog call it still holds whatever
        /// an earlier call left.
        /// </summary>
        public bool TagChanged
        {
            get { return m_bTagChanged; }
        }
        public bool MaintainInInvoiceCurrency
        {
            get { return m_bMaintainInInvoiceCurrency; }
        }

        #endregion

        #region Public Functions
        /// <summary>
        /// This function calculate and adjust bill for customer
        /// </summary>
        /// <returns>
        /// </returns>
        public bool AdjustBill(BillAdjustment[] objBreakupByTag, BillAdjustment[] objAdjustedReferences, CallingType CallingType,
            ReferenceType ReferenceType, int iInvoiceDate,int iInvoiceTime, bool bInvType, int iCustomerId,
            int iHeaderId, bool bHirePurchase, bool bPositiveAmount, bool bAllowOnAccount, string sInvoiceNo,int iFATagId,
            VTTYPE iVTType, AccountTypes iAccountTypes, bool bBeforeAmount, string sNarration, string strCustomer, double dGeneralRoundOff,byte iRoundingType,bool bHideSave=false,bool bExchRateChanged=false)
        {
            bool bResult = false;
            decimal dAmount =0 ;
            decimal dBaseAmount = 0;
            m_iVTType = iVTType;
            m_sNarration = sNarration;
            m_iAccountTypes = iAccountTypes;
            // dAmount sums mBATDBaseCurrency and dBaseAmount sums mBATDBillCurrency over every
            // line. The sign of dAmount later drives the positive flag and the tag checks.
            for (int iCnt = 0; iCnt < objBreakupByTag.Length; iCnt++)
            {
                dAmount += objBreakupByTag[iCnt].mBATDBaseCurrency;
                dBaseAmount += objBreakupByTag[iCnt].mBATDBillCurrency;
            }

            // If either total is zero and bBeforeAmount is false, the method returns without any
            // dialog or server call. Only current rows with iRefType below 2 are kept, with every
            // amount field zeroed, and all other references are dropped. When bBeforeAmount is
            // true, a zero total falls through to the normal path.
            if (dAmount == 0 || dBaseAmount == 0)
            {
                if (!bBeforeAmount)
                {
                    List<BillAdjustment> objBillAdjustmentList = new List<BillAdjustment>();

                    if (objAdjustedReferences != null && objAdjustedReferences.Length != 0)
                    {
                        objBillAdjustmentList = objAdjustedReferences.ToList();

                        // Removing while walking forward needs the i-- so the element that shifts
                        // into slot i is tested next. For example, [keep, drop, keep] ends as
                        // [keep, keep], with both rows zeroed.
                        for (int i = 0; i < objBillAdjustmentList.Count; i++)
                        {
                            if (objBillAdjustmentList[i].iRefType < 2 && objBillAdjustmentList[i].CurrentRow == true)
                            {
                                objBillAdjustmentList[i].mBATDBillCurrency = 0;
                                objBillAdjustmentList[i].mNativeCurrency = 0;
                                objBillAdjustmentList[i].mBATDBaseCurrency = 0;
                                objBillAdjustmentList[i].mBAIDInvoiceCurrency = 0;
                                objBillAdjustmentList[i].OriginalAmount = 0;
                                objBillAdjustmentList[i].OriginalAmountTC = 0;
                            }
                            else
                            {
                                objBillAdjustmentList.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    // Null or empty references give an empty array, and the call still reports
                    // true.
                    m_arrAdjustedBills = objBillAdjustmentList.ToArray();
                    return true;
                }
            }

            // The integer date is read with GlobalPref.CalType and merged with the integer time.
            // The plain integer date still travels alongside as iDate.
            Date objDate = new Date(iInvoiceDate, GlobalPref.CalType);
            Time objTime = new Time(iInvoiceTime);
            m_iInvoiceDate = new Focus.Common.DataStructs.FDateTime(objDate.Year, objDate.Month, objDate.Day, objTime.Hours, objTime.Minutes, objTime.Seconds, GlobalPref.CalType).Value;

            // The sign of the breakup total overrides the caller's bPositiveAmount. Only a zero
            // dAmount, which gets here only when bBeforeAmount is set, keeps the value passed in.
            if (dAmount > 0)
            {
                bPositiveAmount = true;
            }
            else if (dAmount < 0)
            {
                bPositiveAmount = false;
            }

            m_bPositiveAmount = bPositiveAmount;

            objBillFilter.iCustomerId = iCustomerId;
            objBillFilter.iInvoiceDate = m_iInvoiceDate;
            objBillFilter.iDate = iInvoiceDate;
            objBillFilter.iHeaderId = iHeaderId;
            // Body, currency and conversion rate come from the first breakup line, so the array
            // must hold at least one line.
            objBillFilter.iBodyId = objBreakupByTag[0].iBodyId; ;
            objBillFilter.DefaultCurrency = GlobalPref.DefaultCurrency;
            objBillFilter.iCurrencyId = objBreakupByTag[0].iCurrencyId;
            objBillFilter.dRate = objBreakupByTag[0].mBAIDConversionRate;

            // The base currency id comes from the Currency preference of the transaction settings;
            // CalculateAdjustmentAmount compares it with the line currency.
            objBillFilter.iBaseCurrencyId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions_General, (int)TransactionsGeneral.Currency);
            objBillFilter.bPendingInvoice = true;

            // Marks each line negative unless the amount is positive, and switches ReferenceType
            // to AccountsOnly once any line carries the tag relevant to the account type and
            // direction. After the switch it stays AccountsOnly for the remaining lines.
            if (objBreakupByTag != null)
            {
                for (int i = 0; i < objBreakupByTag.Length; i++)
                {
                    objBreakupByTag[i].NegetiveAmount = !bPositiveAmount;

                    // WithARAP and WithAPAR look at the AR or AP tag whatever the sign; the other
                    // account types decide from the sign and the voucher type below.
                    if (m_iAccountTypes == AccountTypes.WithARAP)
                    {
                        if (objBreakupByTag[i].iARTag > 0)
                        {
                            ReferenceType = ReferenceType.AccountsOnly;
                        }
                    }
                    else if (m_iAccountTypes == AccountTypes.WithAPAR)
                    {
                        if (objBreakupByTag[i].iAPTag > 0)
                        {
                            ReferenceType = ReferenceType.AccountsOnly;
                        }
                    }
                    else if ((dAmount > 0 && FConvert.IsItSales((int)m_iVTType)) || (dAmount < 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        if (m_iVTType == VTTYPE.SALES || m_iVTType == VTTYPE.SALES_RETURN)
                        {
                            if (objBreakupByTag[i].iARTag > 0)
                            {
                                ReferenceType = ReferenceType.AccountsOnly;
                            }
                        }
                        else
                        {
                            if (objBreakupByTag[i].iAPTag > 0)
                            {
                                ReferenceType = ReferenceType.AccountsOnly;
                            }
                        }
                    }
                    else if ((dAmount < 0 && FConvert.IsItSales((int)m_iVTType)) || (dAmount > 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        if (m_iVTType == VTTYPE.DELIVERY_CHALAN || m_iVTType == VTTYPE.PURCHASE_RETURN)
                        {
                            if (objBreakupByTag[i].iAPTag > 0)
                            {
                                ReferenceType = ReferenceType.AccountsOnly;
                            }
                        }
                        else
                        {
                            if (objBreakupByTag[i].iARTag > 0)
                            {
                                ReferenceType = ReferenceType.AccountsOnly;
                            }
                        }
                    }
                }
            }
            // The filter keeps only the sign, as 1 or -1, not the amount.
            if (bPositiveAmount)
            {
                objBillFilter.dAmount = 1;
            }
            else
            {
                objBillFilter.dAmount = -1;
            }
            m_iCustomerId = iCustomerId;
            m_bInvType = bInvType;
            // Uses the same preference as the filter's base currency id.
            m_iCurrencyId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions_General, (int)TransactionsGeneral.Currency);
            // The order matters. CalculateAdjustmentAmount sets each line's iTag and accumulates
            // m_dAmount. AssignARAPTag uses that sign to load master types and the new-reference
            // flags. FormBreakupByTagData needs both to merge lines, and it replaces
            // objBreakupByTag with the merged array used below.
            if (bHirePurchase)
            {
                CalculateAdjustmentAmount(objBreakupByTag);
                AssignARAPTag();
                FormBreakupByTagData(ref objBreakupByTag);
            }
            if (bHirePurchase)
            {
                // The dialog gets the absolute accumulated amount, plus the currency and tag of
                // the first merged line.
                wndHirePurchaseSale wndHirePurchaseSaleForm = new wndHirePurchaseSale(iHeaderId, Math.Abs(this.dAmount), iCustomerId, iInvoiceDate, sInvoiceNo, m_iInvoiceDate, objBreakupByTag[0].iCurrencyId, objBreakupByTag[0].iTag);
                wndHirePurchaseSaleForm.ShowDialog();
                m_objHPHeader = wndHirePurchaseSaleForm.HPData;
                // The header's flag comes straight from the preference, but iCurrencyId follows
                // bMaintainInInviceCurrency. That field is set only for a positive amount;
                // otherwise it keeps its earlier value, which is false on a new instance. The line
                // currency is used when the field is true, the base currency otherwise.
                m_objHPHeader.MaintainInInviceCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.MaintainInInvoiceCurrency));
                m_objHPHeader.iCurrencyId = bMaintainInInviceCurrency ? objBillFilter.iCurrencyId : objBillFilter.iBaseCurrencyId;
                m_bMaintainInInvoiceCurrency = bMaintainInInviceCurrency;
                return (bool)wndHirePurchaseSaleForm.DialogResult;                
            }
            // Frontend calls show the interactive window with the breakup lines as passed and
            // marked by sign, then copy its totals, adjusted bills and currency flag into the
            // fields.
            if (CallingType == CallingType.Frontend)
            {
                wndAdjustmentByBill wndAdjustForm = new wndAdjustmentByBill(m_iInvoiceDate, objBreakupByTag, objAdjustedReferences, ReferenceType, 
                        bInvType, m_iCustomerId, m_bPositiveAmount, iHeaderId, iInvoiceDate, iFATagId, iVTType, iAccountTypes, 
                        m_sNarration, strCustomer, dGeneralRoundOff, iRoundingType, bHideSave, bBeforeAmount, bExchRateChanged);
                wndAdjustForm.ShowDialog();
                m_dAmount = wndAdjustForm.dAmount;
                m_dBaseAmount = wndAdjustForm.dBaseAmount;
                m_arrAdjustedBills = wndAdjustForm.AdjustedBills;
                m_bMaintainInInvoiceCurrency = wndAdjustForm.MaintainInInvoiceCurrency;
                return (bool)wndAdjustForm.DialogResult;
            }
            else
            {
                // Other calling types run the automatic adjustment on the server. ReturnData is
                // read as a list in this fixed order: amount, second amount, adjusted bills array,
                // tag-changed flag, maintain-in-invoice-currency flag.
                Output objOutput = GlobalPref.CallServeRequest(TransMethods.AutoAdjustBills, m_iInvoiceDate, objBreakupByTag, objAdjustedReferences, ReferenceType,
                        bInvType, m_iCustomerId, m_bPositiveAmount, iHeaderId, iInvoiceDate, iFATagId, iVTType, iAccountTypes, CallingType,
                        m_sNarration, dGeneralRoundOff, iRoundingType,bExchRateChanged);

                m_dAmount = Convert.ToDecimal(((List<object>)objOutput.ReturnData)[0]);
                m_dBaseAmount = Convert.ToDecimal(((List<object>)objOutput.ReturnData)[1]);
                m_arrAdjustedBills = (BillAdjustment[])((List<object>)objOutput.ReturnData)[2];
                m_bTagChanged = Convert.ToBoolean(((List<object>)objOutput.ReturnData)[3]);
                m_bMaintainInInvoiceCurrency = Convert.ToBoolean(((List<object>)objOutput.ReturnData)[4]);

                if (m_bTagChanged)
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region Private Functions
        /// <summary>
        /// This function is used to assign ARAP tag
        /// </summary>
        /// <returns>
        /// </returns>

        private void AssignARAPTag()
        {
            // The sign of m_dAmount, accumulated by CalculateAdjustmentAmount, picks the branch,
            // and a zero amount takes the else branch. Only the positive branch loads the
            // maintain-in-invoice-currency preference.
            if (m_dAmount > 0) //Receipt
            {
                bMaintainInInviceCurrency = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.MaintainInInvoiceCurrency));

                // Positive amount without invoice type: against values come from the against
                // preferences and new values from the new ones. The product flags read the same
                // keys as the account flags.
                if (!m_bInvType)
                {
                    m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AgainstMasterType);
                    m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.NewMasterType);
                    m_bAccountAgainstRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountAgainstRef));
                    m_bProductAgainstRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountAgainstRef));
                    m_bAccountNewRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountNewRef));
                    m_bProductNewRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountNewRef));
                }
                else
                {
                    // Positive amount with invoice type: every value, against and new alike, comes
                    // from NewMasterType and AccountNewRef.
                    m_iAgainstRefMasterTypeId =Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.NewMasterType);
                    m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.NewMasterType);
                    m_bAccountAgainstRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountNewRef));
                    m_bProductAgainstRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountNewRef));
                    m_bAccountNewRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountNewRef));
                    m_bProductNewRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountNewRef));
                }
            }
            else
            {
                if (!m_bInvType)
                {
                    // Zero or negative amount without invoice type: the roles swap, so against
                    // values come from the new-reference keys and new values from the against
                    // keys. For example, with AccountAgainstRef true, m_bAccountNewRef becomes
                    // true and FormBreakupByTagData splits by account.
                    m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.NewMasterType);
                    m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AgainstMasterType);
                    m_bAccountAgainstRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountNewRef));
                    m_bProductAgainstRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountNewRef));
                    m_bAccountNewRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountAgainstRef));
                    m_bProductNewRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountAgainstRef));

                }
                else
                {
                    // Zero or negative amount with invoice type: every value comes from
                    // AgainstMasterType and AccountAgainstRef.
                    m_iAgainstRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AgainstMasterType);
                    m_iNewRefMasterTypeId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AgainstMasterType);
                    m_bAccountAgainstRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountAgainstRef));
                    m_bProductAgainstRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountAgainstRef));
                    m_bAccountNewRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountAgainstRef));
                    m_bProductNewRef = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.New_Reference_Setting, (int)NewReferenceSetting.AccountAgainstRef));

                }
            }
            // A master type preference of 0 falls back to 1, so neither id is 0 when this method
            // returns.
            m_iAgainstRefMasterTypeId = m_iAgainstRefMasterTypeId == 0 ? 1 : m_iAgainstRefMasterTypeId;
            m_iNewRefMasterTypeId = m_iNewRefMasterTypeId == 0 ? 1 : m_iNewRefMasterTypeId;
        }

       
        /// <summary>
        /// Computes each line's base amount and tag, mirrors tag, account and product into a
        /// BreakUpFilter entry, stamps the customer id into iCode, and attaches the entries to
        /// objBillFilter. It changes the caller's line objects in place.
        /// </summary>
        private void CalculateAdjustmentAmount(BillAdjustment[] objBreakupByTag)
        {
            BreakUpFilter[] objByTagBreakup = new BreakUpFilter[objBreakupByTag.Length];
            decimal dBaseCurrency = 0;
            for (int i = 0; i < objBreakupByTag.Length; i++)
            {
                objByTagBreakup[i] = new BreakUpFilter();
                // Both branches compute the same product, so the base amount is always invoice
                // amount times conversion rate; 100 at rate 1.5 gives 150.
                if (objBillFilter.iBaseCurrencyId == objBillFilter.iCurrencyId)
                {
                    objBreakupByTag[i].mBATDBaseCurrency = objBreakupByTag[i].mBAIDInvoiceCurrency * objBreakupByTag[i].mBAIDConversionRate;
                }
                else
                {
                    objBreakupByTag[i].mBATDBaseCurrency = objBreakupByTag[i].mBAIDInvoiceCurrency * objBreakupByTag[i].mBAIDConversionRate;
                }
                // m_dAmount is a running total that is not reset here. In the Both case, each
                // line's tag therefore follows the sign of the total up to and including that
                // line. For example, +150 then -200 on a sales type gives the AP tag to the first
                // line and the AR tag to the second, which sees -50.
                m_dAmount += objBreakupByTag[i].mBAIDInvoiceCurrency * objBreakupByTag[i].mBAIDConversionRate;
                dBaseCurrency += dBaseCurrency + objBreakupByTag[i].mBATDBaseCurrency / objBreakupByTag[i].mBAIDConversionRate;
                // WithARAP and SALES_RETURN are tested first, so a SALES_RETURN takes the AR tag
                // even under WithAPAR.
                if (m_iAccountTypes == AccountTypes.WithARAP || m_iVTType == VTTYPE.SALES_RETURN)
                {
                    objByTagBreakup[i].iTag = objBreakupByTag[i].iARTag;
                    objBreakupByTag[i].iTag = objBreakupByTag[i].iARTag;
                }
                else if (m_iAccountTypes == AccountTypes.WithAPAR || m_iVTType == VTTYPE.PURCHASE_RETURN)
                {
                    objByTagBreakup[i].iTag = objBreakupByTag[i].iAPTag;
                    objBreakupByTag[i].iTag = objBreakupByTag[i].iAPTag;
                }
                else if (m_iAccountTypes == AccountTypes.Both)
                {
                    if ((m_dAmount > 0 && FConvert.IsItSales((int)m_iVTType)) || (m_dAmount < 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        objByTagBreakup[i].iTag = objBreakupByTag[i].iAPTag;
                        objBreakupByTag[i].iTag = objBreakupByTag[i].iAPTag;
                    }
                    else if ((m_dAmount < 0 && FConvert.IsItSales((int)m_iVTType)) || (m_dAmount > 0 && !FConvert.IsItSales((int)m_iVTType)))
                    {
                        objByTagBreakup[i].iTag = objBreakupByTag[i].iARTag;
                        objBreakupByTag[i].iTag = objBreakupByTag[i].iARTag;
                    }
                }
                objByTagBreakup[i].iAccount = objBreakupByTag[i].iAccount;
                objByTagBreakup[i].iProduct = objBreakupByTag[i].iProduct;
                objBreakupByTag[i].iCode = objBillFilter.iCustomerId;
            }
            objBillFilter.BreakUpFilter = objByTagBreakup;
        }

        /// <summary>
        /// Merges the sorted lines into groups and replaces the caller's array with one line per
        /// group. The first line of each group is itself the merged object, updated in place. It
        /// holds absolute sums of mBATDBaseCurrency and mAAIDBaseCurrency, mBATDBillCurrency equal
        /// to base divided by mBAIDConversionRate, and mBATDConversionRate copied from
        /// mBAIDConversionRate.
        /// </summary>
        private void FormBreakupByTagData(ref BillAdjustment[] objBreakupByTag)
        {
            try
            {
                List<BillAdjustment> objBillAdjustmentList = new List<BillAdjustment>();
                int iTag = 0, iAccount = 0, iProduct = 0;
                #region Sorting &Assinging objbilladj to list
                // Sorting by tag, then account (left out when only product splits lines), then
                // product lets merging compare each line with the group in progress only.
                BillAdjustment[] objSortArray = objBreakupByTag.OrderBy(c1 => c1.iTag).ThenBy(c2 => (!m_bAccountNewRef && m_bProductNewRef) ? 0 : c2.iAccount).ThenBy(c3 => c3.iProduct).ToArray();
                // The fresh object is replaced at once, so the group in progress is always one of
                // the sorted lines.
                BillAdjustment objByTagBreakup = new BillAdjustment();
                // These hold the keys of the group in progress, which each following line is
                // compared against.
                iTag = objSortArray[0].iTag;
                iAccount = objSortArray[0].iAccount;
                iProduct = objSortArray[0].iProduct;
                objByTagBreakup = objSortArray[0];

                #region Assigning objectarray to list
                // Normalizes the first group; a base of -300 at rate 1.5 becomes 300 with a bill
                // amount of 200.
                objByTagBreakup.mBATDBaseCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency);
                objByTagBreakup.mBATDConversionRate = objByTagBreakup.mBAIDConversionRate;
                objByTagBreakup.mBATDBillCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) / objByTagBreakup.mBAIDConversionRate;
                // Each pass re-normalizes the group in progress before comparing line i with the
                // stored keys.
                for (int i = 1; i < objSortArray.Length; i++)
                {
                    objByTagBreakup.mBATDBaseCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency);
                    objByTagBreakup.mBATDConversionRate = objByTagBreakup.mBAIDConversionRate;
                    objByTagBreakup.mBATDBillCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) / objByTagBreakup.mBAIDConversionRate;
                    if (iTag == objSortArray[i].iTag)
                    {
                        // Within one tag, the new-reference flags decide which keys must also
                        // match before lines are merged.
                        if (m_bAccountNewRef && m_bProductNewRef)
                        {
                            // Both flags: merge only on the same account and product. For example,
                            // two lines for account 10, product 3 with bases 50 and -20 become one
                            // line with base 70.
                            if (iAccount == objSortArray[i].iAccount && iProduct == objSortArray[i].iProduct)
                            {
                                objByTagBreakup.mBATDBaseCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) + Math.Abs(objSortArray[i].mBATDBaseCurrency);
                                objByTagBreakup.mAAIDBaseCurrency = Math.Abs(objByTagBreakup.mAAIDBaseCurrency) + Math.Abs(objSortArray[i].mAAIDBaseCurrency);
                                objByTagBreakup.mBATDBillCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) / objByTagBreakup.mBAIDConversionRate;
                                objByTagBreakup.mBATDConversionRate = objByTagBreakup.mBAIDConversionRate;
                            }
                            else
                            {
                                objBillAdjustmentList.Add(objByTagBreakup);
                                objByTagBreakup = new BillAdjustment();

                                objByTagBreakup = objSortArray[i];

                                // A new group starting on a zero line skips ahead to the first
                                // nonzero line after it, leaving i on that line so the outer loop
                                // resumes past it. For lines A, B(0), C(5) with different keys, A
                                // is pushed, B is skipped and C becomes the group. If the rest are
                                // all zero, the last of them remains and the final check drops it.
                                if (Math.Abs(objByTagBreakup.mBATDBaseCurrency) == 0)
                                {
                                    i++;
                                    for (int j = i; j < objSortArray.Length; j++)
                                    {
                                        if (Math.Abs(objByTagBreakup.mBATDBaseCurrency) > 0)
                                        {
                                            break;
                                        }
                                        i = j;
                                        objByTagBreakup = objSortArray[i];
                                    }
                                }
                                // When the zero line was the last one, i has run past the end, so
                                // the keys are not updated.
                                if (i < objSortArray.Length)
                                {
                                    iTag = objSortArray[i].iTag;
                                    iAccount = objSortArray[i].iAccount;
                                    iProduct = objSortArray[i].iProduct;
                                    objByTagBreakup.mBATDBaseCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency);
                                    objByTagBreakup.mBATDConversionRate = objByTagBreakup.mBAIDConversionRate;
                                    objByTagBreakup.mBATDBillCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) / objByTagBreakup.mBAIDConversionRate;
                                }
                            }
                        }
                        else if (m_bAccountNewRef && !m_bProductNewRef)
                        {
                            // Account only: for tag 5, lines for account 10 (100), account 10
                            // (-40) and account 11 (30) at rate 2 give account 10 with base 140
                            // and bill 70, and account 11 with base 30 and bill 15.
                            if (iAccount == objSortArray[i].iAccount)
                            {
                                objByTagBreakup.mBATDBaseCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) + Math.Abs(objSortArray[i].mBATDBaseCurrency);
                                objByTagBreakup.mAAIDBaseCurrency = Math.Abs(objByTagBreakup.mAAIDBaseCurrency) + Math.Abs(objSortArray[i].mAAIDBaseCurrency);
                                objByTagBreakup.mBATDBillCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) / objByTagBreakup.mBAIDConversionRate;
                                objByTagBreakup.mBATDConversionRate = objByTagBreakup.mBAIDConversionRate;
                            }
                            else
                            {
                                objBillAdjustmentList.Add(objByTagBreakup);
                                objByTagBreakup = new BillAdjustment();
                                objByTagBreakup = objSortArray[i];
                                iTag = objSortArray[i].iTag;
                                iAccount = objSortArray[i].iAccount;
                                iProduct = objSortArray[i].iProduct;
                                objByTagBreakup.mBATDBaseCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency);
                                objByTagBreakup.mBATDBillCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) / objByTagBreakup.mBAIDConversionRate;
                                objByTagBreakup.mBATDConversionRate = objByTagBreakup.mBAIDConversionRate;
                            }
                        }
                        else if (!m_bAccountNewRef && m_bProductNewRef)
                        {
                            // Product only: the sort used 0 for account here, so lines of one
                            // product sit next to each other within a tag.
                            if (iProduct == objSortArray[i].iProduct)
                            {
                                objByTagBreakup.mBATDBaseCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) + Math.Abs(objSortArray[i].mBATDBaseCurrency);
                                objByTagBreakup.mAAIDBaseCurrency = Math.Abs(objByTagBreakup.mAAIDBaseCurrency) + Math.Abs(objSortArray[i].mAAIDBaseCurrency);
                                objByTagBreakup.mBATDBillCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) / objByTagBreakup.mBAIDConversionRate;
                                objByTagBreakup.mBATDConversionRate = objByTagBreakup.mBAIDConversionRate;
                            }
                            else
                            {
                                objBillAdjustmentList.Add(objByTagBreakup);
                                objByTagBreakup = new BillAdjustment();
                                objByTagBreakup = objSortArray[i];
                                iTag = objSortArray[i].iTag;
                                iAccount = objSortArray[i].iAccount;
                                iProduct = objSortArray[i].iProduct;
                                objByTagBreakup.mBATDBaseCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency);
                                objByTagBreakup.mBATDBillCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) / objByTagBreakup.mBAIDConversionRate;
                                objByTagBreakup.mBATDConversionRate = objByTagBreakup.mBAIDConversionRate;
                            }
                        }
                        else
                        {
                            // Neither flag: every line of a tag folds into the first one, and the
                            // keys move on to the line just merged.
                            objByTagBreakup.mBATDBaseCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) + Math.Abs(objSortArray[i].mBATDBaseCurrency);
                            objByTagBreakup.mAAIDBaseCurrency = Math.Abs(objByTagBreakup.mAAIDBaseCurrency) + Math.Abs(objSortArray[i].mAAIDBaseCurrency);
                            objByTagBreakup.mBATDBillCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) / objByTagBreakup.mBAIDConversionRate;
                            objByTagBreakup.mBATDConversionRate = objByTagBreakup.mBAIDConversionRate;
                            iTag = objSortArray[i].iTag;
                            iAccount = objSortArray[i].iAccount;
                            iProduct = objSortArray[i].iProduct;
                        }
                    }
                    else
                    {
                        // A new tag always closes the current group, whatever the flags, and the
                        // next line starts a new one.
                        objByTagBreakup.mBATDBillCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) / objByTagBreakup.mBAIDConversionRate;
                        objByTagBreakup.mBATDConversionRate = objByTagBreakup.mBAIDConversionRate;
                        objBillAdjustmentList.Add(objByTagBreakup);
                        objByTagBreakup = new BillAdjustment();
                        objByTagBreakup = objSortArray[i];
                        objByTagBreakup.mBATDBaseCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency);
                        objByTagBreakup.mBATDBillCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) / objByTagBreakup.mBAIDConversionRate;
                        objByTagBreakup.mBATDConversionRate = objByTagBreakup.mBAIDConversionRate;
                        iTag = objSortArray[i].iTag;
                        iAccount = objSortArray[i].iAccount;
                        iProduct = objSortArray[i].iProduct;
                    }
                }
                // Normalizes the last group, which the loop never pushes.
                objByTagBreakup.mBATDBaseCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency);
                objByTagBreakup.mBATDConversionRate = objByTagBreakup.mBAIDConversionRate;
                objByTagBreakup.mBATDBillCurrency = Math.Abs(objByTagBreakup.mBATDBaseCurrency) / objByTagBreakup.mBAIDConversionRate;
                #endregion
                #region bill amount check

                // With several lines, the last group is kept only if its base is nonzero; a
                // single-line input is kept even at zero. Only the both-flags branch skips zero
                // lines, so the other branches can push zero groups earlier in the loop.
                if (objSortArray.Length > 1)
                {
                    if (Math.Abs(objByTagBreakup.mBATDBaseCurrency) > 0)
                    {
                        objBillAdjustmentList.Add(objByTagBreakup);
                    }
                }
                else
                {
                    objBillAdjustmentList.Add(objByTagBreakup);
                }

                #endregion

                // The caller's array is replaced only here. If anything throws earlier, for
                // example on an empty input or a zero conversion rate, the catch leaves the
                // caller's array reference as it was, though lines already touched stay modified.
                objBreakupByTag = objBillAdjustmentList.ToArray();
                #endregion
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
    #endregion
}
