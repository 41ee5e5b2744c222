/*
 * Works out how a voucher line's amount is automatically set against a party's pending bill
 * references. Four constructors feed it: a whole Transaction, a single Adjustments record (whose
 * references are loaded when it has a body id), an Adjustments record with references already
 * loaded, or ready-made breakup and reference arrays. The first three go through AdjustmentBills,
 * which skips accounts that are not sundry debtors, creditors or salesmen and reads the voucher's
 * reference and calling types from cCore_Vouchers_0. AdjustBills then fills the shared fields:
 * m_objBillFilter, the breakup and reference arrays, the currency details and the selected index.
 * After that it runs RefreshScreenData, then AdjustOnFIFO or PickNewRef, and finally OK, which all
 * work on those fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DataLayer;
using Focus.Transactions.DataStructs;
using Focus.DatabaseFactory;
using Focus;

using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Transactions.BL
{

    public partial class AutoAdjustBills
    {
        /// <summary>
        /// Reads four preference values into a fixed-order array, using pairs (0,0), (0,1), (3,0)
        /// and (3,3). It uses whatever iYearId currently holds and replaces the shared
        /// objVoucherPopups field as a side effect.
        /// </summary>
        private int[] GetARAPTagTypes(Database m_db, int iCompanyId)
        {
            int[] arrTagTypes = new int[4];
            
            objVoucherPopups = new VoucherPopups();
            arrTagTypes[0] = objVoucherPopups.GetPreferenceValue(0, 0, ref m_db, iYearId,iCompanyId);
            arrTagTypes[1] = objVoucherPopups.GetPreferenceValue(0, 1, ref m_db, iYearId,iCompanyId);
            arrTagTypes[2] = objVoucherPopups.GetPreferenceValue(3, 0, ref m_db, iYearId,iCompanyId);
            arrTagTypes[3] = objVoucherPopups.GetPreferenceValue(3, 3, ref m_db, iYearId,iCompanyId);
            return arrTagTypes;
        }
        /// <summary>
        /// Looks up the account type for a master id in mCore_Account. Any exception, such as a
        /// DBNull result failing the conversion, is logged to a file whose name contains the
        /// current time, and 0 is returned.
        /// </summary>
        public int GetAccountType(int iCode, Database objDB)
        {
            string sQry = null;
            int iAccountType = 0;
            try
            {
                sQry = string.Format("SELECT iAccountType FROM mCore_Account  WHERE iMasterId = {0}", iCode);
                // A null scalar, meaning no matching row, converts to 0 rather than throwing.
                iAccountType = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sQry));
            }
            catch(Exception ex)
            {
                iAccountType = 0;
                FConvert.LogFile(string.Format("AutoAdjust{0}.log", System.DateTime.Now.ToString()), string.Format("GetAccountType:Exception:{0}", ex.ToString()));
            }
            return iAccountType;
        }
        /// <summary>
        /// Feeds each qualifying body row of a posted transaction through AdjustmentBills, reusing
        /// one Adjustments object. Fields that are not assigned in the loop keep the same value for
        /// every row.
        /// </summary>
        public AutoAdjustBills(Transaction objTrans, int iCompanyId)
        {
            var objAdjustment = new Adjustments();
            // The mask keeps only the voucher family byte, so 0x1203 becomes 0x1200 and can be
            // compared with VTTYPE members.
            Focus.Common.DataStructs.VTTYPE iVTType = (Focus.Common.DataStructs.VTTYPE)(objTrans.Header.VoucherType & 0xFF00);
            BillAdjustment[] objAdjusted = null;
            bool bSouthSales = false, bMaintainCrDr = false;
            int i, iLocation = objTrans.BodyData.Length;

            // For sales-type vouchers and the Sales and Purchase families, only row 0 is processed
            // (iLocation = 1), and its Book is used as the party instead of Code.
            if (FConvert.IsItSales(objTrans.Header.VoucherType) || iVTType == Focus.Common.DataStructs.VTTYPE.Sales || iVTType == Focus.Common.DataStructs.VTTYPE.Purchase)
            {
                bSouthSales = true;
                iLocation = 1;
                bMaintainCrDr = false;
            }
            else
                switch (iVTType)
                {
                    // JV, Contra, Payment and BRS take OriginalAmounts[0]. Every other family,
                    // including the sales branch above, takes OriginalAmounts[1].
                    case Focus.Common.DataStructs.VTTYPE.JV: case Focus.Common.DataStructs.VTTYPE.Contra: case Focus.Common.DataStructs.VTTYPE.Payment: case Focus.Common.DataStructs.VTTYPE.BRS:
                        bMaintainCrDr = true;
                        break;
                }
            
            for (i = 0; i < iLocation; i++)
            {
                objAdjusted = objTrans.BodyData[i].BillwiseData;
                objAdjustment.dDueDate = objTrans.BodyData[i].DueDate;
                objAdjustment.iBodyId = objTrans.BodyData[i].BodyId;
                objAdjustment.iCurrencyId = objTrans.BodyData[i].CurrencyId;
                objAdjustment.iAPTagId = 0;
                objAdjustment.iARTagId = 0;
                int iCode = 0;
                iCode = bSouthSales ? objTrans.BodyData[i].Book : objTrans.BodyData[i].Code;                    
                objAdjustment.iCustomerId = iCode;
                // The index depends only on bMaintainCrDr, so a non-sales, non-JV-like voucher
                // processes all rows but still reads element 1.
                objAdjustment.mAmount = objTrans.BodyData[i].OriginalAmounts[bMaintainCrDr ? 0 : 1];
                objAdjustment.mConversionRate = objTrans.BodyData[i].ExchangeRate;
                objAdjustment.mLocalConversionRate = objTrans.BodyData[i].LocalExchangeRate;
                objAdjustment.iHeaderId = objTrans.Header.HeaderId;
                objAdjustment.iInvoiceDate = objTrans.Header.Date;
                objAdjustment.iVTType = objTrans.Header.VoucherType;
                // An empty voucher number leaves the ByVoucher parsing in AdjustBills with nothing
                // to split, so the caller's BillWiseAdjustVouches list (null here) stays in the
                // filter.
                objAdjustment.VoucherNo = "";
                AdjustmentBills(objAdjustment, objAdjusted, iCompanyId);
            }
        }
        /// <summary>
        /// Builds a filter from the adjustment and loads the existing references only when iBodyId
        /// is positive. Otherwise it passes null references, which AdjustBills treats as having no
        /// prior adjustments.
        /// </summary>
        public AutoAdjustBills(Adjustments objAdjustments, int iCompanyId, int iLoginId)
        {
            m_iCompanyId = iCompanyId;
            m_iLoginId = iLoginId;
            Database objDb = null;
            if (objDb == null)
            {
                objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            BillAdjustment[] objAdjustedReferences = null;
            if (objAdjustments.iBodyId > 0)
            {
                BillFilter espAdjustment = new BillFilter();
                espAdjustment.iCustomerId = objAdjustments.iCustomerId;
                espAdjustment.iInvoiceDate = objAdjustments.iInvoiceDate;
                espAdjustment.iBodyId = objAdjustments.iBodyId;
                espAdjustment.iHeaderId = objAdjustments.iHeaderId; 
                espAdjustment.dAmount = objAdjustments.mAmount;
                VoucherPopups objVoucherPopups = new VoucherPopups();
                // Preference (4,10) supplies the base currency id. The currency details fetched
                // for it are needed by LoadBillAdjustmentsInternal through the filter.
                espAdjustment.iBaseCurrencyId = Convert.ToInt32(objVoucherPopups.GetPreferenceValue(4, 10, ref objDb, iYearId, iCompanyId));
                espAdjustment.DefaultCurrency = objVoucherPopups.GetCurrencyDetails(espAdjustment.iBaseCurrencyId, ref objDb, iCompanyId);
                // iYearId is a field. This constructor does not set it before this call;
                // AdjustBills assigns it later.
                objAdjustedReferences = objVoucherPopups.LoadBillAdjustmentsInternal(espAdjustment, iYearId, ref objDb, 0, iCompanyId, iLoginId);
            }
            AdjustmentBills(objAdjustments, objAdjustedReferences, iCompanyId);
        }
        /// <summary>
        /// Uses references the caller already has, so no database load happens here.
        /// </summary>
        public AutoAdjustBills(Adjustments objAdjustments, BillAdjustment[] objAdjustedReferences, int iCompanyId)
        {
            AdjustmentBills(objAdjustments, objAdjustedReferences, iCompanyId);
        }
        
        /// <summary>
        /// Turns one Adjustments record into a single-row breakup and resolves how it should be
        /// adjusted before calling AdjustBills.
        /// </summary>
        public void AdjustmentBills(Adjustments objAdjustments, BillAdjustment[] objAdjustedReferences, int iCompanyId)
        {
            Transactions objTransactions = new Transactions();
            // The type comes from Transactions.GetAccountType, not this class's method of the same
            // name. Any account outside the three sundry types returns with nothing adjusted.
            AccountTypes iAccountType = (AccountTypes)objTransactions.GetAccountType(objAdjustments.iCustomerId, iCompanyId);
            if (iAccountType != Focus.Common.DataStructs.AccountTypes.Sundry_Creditors && iAccountType != Focus.Common.DataStructs.AccountTypes.Sundry_Debtors
               && iAccountType != Focus.Common.DataStructs.AccountTypes.Sundry_Salesmen)
            {
                return;
            }
            List<BillAdjustment> LstBillAdjustment = new List<BillAdjustment>();
            // Invoice and bill amounts are the raw amount, and the base amount is amount times
            // rate. For example, 100 at rate 3.5 gives a base of 350, which AdjustBills later sums
            // to decide whether anything needs adjusting.
            LstBillAdjustment.Add(new BillAdjustment() { dDueDate = objAdjustments.dDueDate, iAPTag = objAdjustments.iAPTagId, iARTag = objAdjustments.iARTagId, iBodyId = objAdjustments.iBodyId, iCode = objAdjustments.iCustomerId, iCurrencyId = objAdjustments.iCurrencyId, mBATDConversionRate = objAdjustments.mConversionRate
                , mBAIDConversionRate = objAdjustments.mConversionRate, mBAIDInvoiceCurrency = objAdjustments.mAmount, mBATDBillCurrency = objAdjustments.mAmount, mBATDBaseCurrency = objAdjustments.mAmount * objAdjustments.mConversionRate });
                                       
            // Both lookups use the full voucher type, not the masked family, as the key into
            // cCore_Vouchers_0.
            ReferenceType objReferenceType=this.GetReferenceType(objAdjustments.iVTType, iCompanyId);
            CallingType CallingType = this.GetCallingType(objAdjustments.iVTType, iCompanyId);
            // AllMethods is not acted on directly. It becomes UnAdjustedBill for the index-one
            // families and FIFO for all others.
            if (CallingType == Focus.Transactions.DataStructs.CallingType.AllMethods)
            {
                if (IsIndexOneVoucherFamily(objAdjustments.iVTType))
                {
                    CallingType = Focus.Transactions.DataStructs.CallingType.UnAdjustedBill;
                }
                else
                {
                    CallingType = Focus.Transactions.DataStructs.CallingType.FIFO;
                }
            }
          
            // A positive amount marks the adjustment as positive; zero or negative does not.
            // m_bExchRateChanged passes through whatever that field currently holds.
            AdjustBills(objAdjustments.iInvoiceDate, LstBillAdjustment.ToArray(), objAdjustedReferences, objReferenceType, FConvert.IsItSales(objAdjustments.iVTType), objAdjustments.iCustomerId, 
                (objAdjustments.mAmount > 0 ? true : false), objAdjustments.iHeaderId,
                objAdjustments.dDueDate, objAdjustments.iFATagId, objAdjustments.iVTType, iAccountType,CallingType, 
                objAdjustments.sNarration, objAdjustments.VoucherNo, objAdjustments.iAdjustBy, m_bExchRateChanged,iCompanyId);
           
        }

        /// <summary>
        /// Sales-type vouchers, the 0x0F00, 0x1000 and 0x0100 families, bill passing, bill
        /// settlement and payroll: the voucher families that start on index 1 in AdjustBills.
        /// Only the family (iVTType &amp; 0xFF00) is compared.
        /// </summary>
        private static bool IsIndexOneVoucherFamily(int iVTType)
        {
            int iFamily = iVTType & 0xFF00;
            return FConvert.IsItSales(iFamily) || iFamily == 0xf00 || iFamily == 0x1000 || iFamily == 0x0100 || iFamily == (int)Common.DataStructs.VTTYPE.BillPassing || iFamily == (int)Common.DataStructs.VTTYPE.BillSettlement || iFamily == (int)Common.DataStructs.VTTYPE.Payroll;
        }
        /// <summary>
        /// Convenience entry that always adjusts ByVoucher with an empty voucher list and no preset
        /// BillWiseAdjustVouches.
        /// </summary>
        public AutoAdjustBills(long iInvoiceDate, BillAdjustment[] objBreakupByTag, BillAdjustment[] objAdjustedReferences, ReferenceType ReferenceType, bool bInvType, int iCustomerId, bool bPositiveAmount, int iHeaderId,
                int iDate, int iFATagId, int iVTType, AccountTypes iAccountTypes, CallingType CallingType, string sNarration, bool bExchRateChanged,int iCompanyId)
        {            
            AdjustBills(iInvoiceDate, objBreakupByTag, objAdjustedReferences, ReferenceType, bInvType, iCustomerId, bPositiveAmount, iHeaderId,
                iDate, iFATagId, iVTType, iAccountTypes, CallingType,sNarration, string.Empty, AdjustBy.ByVoucher, bExchRateChanged, iCompanyId);
        }
        /// <summary>
        /// objBreakupByTag must hold at least one row, because row 0 supplies the due date,
        /// currency, rates and flag for the whole run. The results are left in fields such as
        /// m_arrAdjustedBills and are not returned.
        /// </summary>
        public void AdjustBills(long iInvoiceDate, BillAdjustment[] objBreakupByTag, BillAdjustment[] objAdjustedReferences, ReferenceType ReferenceType, bool bInvType, int iCustomerId, bool bPositiveAmount, int iHeaderId,
                int iDate, int iFATagId, int iVTType, AccountTypes iAccountTypes, CallingType CallingType, string sNarration, string VoucherNo, AdjustBy iAdjustBy, bool bExchRateChanged, int iCompanyId, List<BillWiseAdjustVouches> BillWiseAdjustVouches=null)
        {            
            m_iCompanyId = iCompanyId;
            // Called after the company id is set and before the other fields are assigned, so
            // anything it initialises is overwritten by the assignments that follow.
            InetVariables();
            m_bExchRateChanged = bExchRateChanged;
            iYearId = FConvert.GetYearId(iCompanyId);
            objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            decimal dflTAmountInvCurr = 0, dflAmountBillCurr = 0;
            m_iCompanyId = iCompanyId;
            objVoucherPopups = new VoucherPopups();
            // Every breakup row is later given row 0's due date, so a due date per row is not
            // kept.
            int iDueDate = objBreakupByTag[0].dDueDate;            
            m_objBillFilter.iBaseCurrencyId = Convert.ToInt32( objVoucherPopups.GetPreferenceValue(4, 10, ref objDb, iYearId, iCompanyId));                        
            m_iVTType = (Focus.Common.DataStructs.VTTYPE)(iVTType & 0xFF00);
            m_iAccountTypes = iAccountTypes;
            for (int iBreakup = 0; iBreakup < objBreakupByTag.Length; iBreakup ++)
            {
                // A currency id of 0 means base currency and is replaced with the base currency id
                // from preference (4,10).
                if (objBreakupByTag[iBreakup].iCurrencyId == 0)
                    objBreakupByTag[iBreakup].iCurrencyId = m_objBillFilter.iBaseCurrencyId;

                objBreakupByTag[iBreakup].dDueDate = iDueDate;
                // These are running totals, so the sign test below for a row uses the sum up to
                // and including that row. Base amounts 100 then -300 give 100 at row 0 and -200 at
                // row 1.
                dflTAmountInvCurr += objBreakupByTag[iBreakup].mBATDBaseCurrency;
                dflAmountBillCurr += objBreakupByTag[iBreakup].mBATDBillCurrency;
                // Any row carrying the matching tag forces ByInvoice. Debtors look at the AR tag
                // and creditors at the AP tag. For other accounts the tag checked depends on the
                // running total's sign and whether the family is sales-type. Once set to
                // ByInvoice, later rows never change it back.
                if (m_iAccountTypes == AccountTypes.Sundry_Debtors)
                {
                    if (objBreakupByTag[iBreakup].iARTag > 0)
                        ReferenceType = ReferenceType.ByInvoice;
                }
                else if (m_iAccountTypes == AccountTypes.Sundry_Creditors)
                {
                    if (objBreakupByTag[iBreakup].iAPTag > 0)
                        ReferenceType = ReferenceType.ByInvoice;
                }
                else if ((dflTAmountInvCurr > 0 && FConvert.IsItSales((int)m_iVTType)) || (dflTAmountInvCurr < 0 && !FConvert.IsItSales((int)m_iVTType)))
                {
                    if (m_iVTType == Focus.Common.DataStructs.VTTYPE.Sales)
                    {
                        if (objBreakupByTag[iBreakup].iARTag > 0)
                            ReferenceType = ReferenceType.ByInvoice;
                    }
                    else
                    {
                        if (objBreakupByTag[iBreakup].iAPTag > 0)
                            ReferenceType = ReferenceType.ByInvoice;
                    }
                }
                else if ((dflTAmountInvCurr < 0 && FConvert.IsItSales((int)m_iVTType)) || (dflTAmountInvCurr > 0 && !FConvert.IsItSales((int)m_iVTType)))
                {
                    if (m_iVTType == Focus.Common.DataStructs.VTTYPE.Purchase)
                    {
                        if (objBreakupByTag[iBreakup].iAPTag > 0)
                            ReferenceType = ReferenceType.ByInvoice;
                    }
                    else
                    {
                        if (objBreakupByTag[iBreakup].iARTag > 0)
                            ReferenceType = ReferenceType.ByInvoice;
                    }
                }
            }
            
            // If either total is zero there is nothing to apply. References with iRefType below 2
            // are kept with their amounts zeroed, and all others are removed.
            if (dflTAmountInvCurr == 0 || dflAmountBillCurr == 0)
            {
                List<BillAdjustment> LstBillAdjustment = new List<BillAdjustment>();
                if (objAdjustedReferences != null && objAdjustedReferences.Length != 0)
                {
                    // ToList copies the list but not its elements. BillAdjustment must be a
                    // reference type for the member assignments below to compile, so the zeroing
                    // also changes the caller's objects.
                    LstBillAdjustment = objAdjustedReferences.ToList();
                    for (int indx = 0; indx < LstBillAdjustment.Count; indx++)
                    {
                        if (LstBillAdjustment[indx].iRefType < 2)
                        {
                            LstBillAdjustment[indx].mBATDBillCurrency = 0;
                            LstBillAdjustment[indx].mNativeCurrency = 0;
                            LstBillAdjustment[indx].mBATDBaseCurrency = 0;
                        }
                        else { LstBillAdjustment.RemoveAt(indx); indx--; }
                    }
                }
                m_arrAdjustedBills = LstBillAdjustment.ToArray();
                return;
            }

            m_sNarration = sNarration;
            // This overrides the bInvType argument, which is not read anywhere in this method.
            m_bInvType = FConvert.IsItSales((int)m_iVTType);
            m_iHeaderId = iHeaderId;
            m_bPositiveAmount = bPositiveAmount;
            
            m_objBillFilter.iCustomerId = iCustomerId;
            m_objBillFilter.iHeaderId = m_iHeaderId;
            m_objBillFilter.DefaultCurrency = objVoucherPopups.GetCurrencyDetails(m_objBillFilter.iBaseCurrencyId, ref objDb, iCompanyId);
            m_objBillFilter.iInvoiceDate = iInvoiceDate;
            m_objBillFilter.VoucherType = m_iVTType;
            m_objBillFilter.iDate = iDate;
            // The caller's list is used unless parsing below replaces it.
            m_objBillFilter.BillWiseAdjustVouches = BillWiseAdjustVouches;


            // for Voucher level Adjustments adjustment is based on PendingVoucherNos
            if (iAdjustBy == AdjustBy.ByVoucher || iAdjustBy == AdjustBy.ByRef_v2)
            {
                m_objBillFilter.PendingVoucherNos = VoucherNo;
                if (m_objBillFilter.PendingVoucherNos != null && m_objBillFilter.PendingVoucherNos.Replace(" ", "") != "")
                {
                    // Entries are split on comma, semicolon or pipe, and each entry may be
                    // "voucher~amount". "A1~50;B2" yields A1 with 50 and B2 with 0, and
                    // PendingVoucherNos becomes "A1,B2,". Every number is followed by a comma, the
                    // last one included.
                    string[] arrvouches = m_objBillFilter.PendingVoucherNos.Split(new char[] { ',', ';','|' });
                    List<BillWiseAdjustVouches> BWAdjustVouches = new List<BillWiseAdjustVouches>();
                    m_objBillFilter.PendingVoucherNos = "";
                    for (int i = 0; i < arrvouches.Length; i++)
                    {
                        string[] adjustvouches = arrvouches[i].Split(new char[] { '~' });
                        decimal damt = 0;
                        if (adjustvouches.Length == 2)
                        {
                            // Convert.ToDecimal uses the current culture and throws on text that
                            // is not a number, which is not caught here.
                            damt = Convert.ToDecimal(adjustvouches[1]);
                        }
                        m_objBillFilter.PendingVoucherNos = m_objBillFilter.PendingVoucherNos + adjustvouches[0].Trim();
                        if (i <= arrvouches.Length)
                        {
                            m_objBillFilter.PendingVoucherNos = m_objBillFilter.PendingVoucherNos + ",";
                        }
                        BWAdjustVouches.Add(new BillWiseAdjustVouches() { VoucherNo = adjustvouches[0], Ref = 0, RefType = (byte)ReferenceType.ByVoucher, Amount = damt });
                    }
                    m_objBillFilter.BillWiseAdjustVouches = BWAdjustVouches;
                }
            }
            else
            {
                // Reference-based adjustment puts the raw text into PendingRefNos.
                m_objBillFilter.PendingRefNos = VoucherNo;
                //it is fixed for AdjustByRef, it makes adjustment based on Ref
                if (m_objBillFilter.PendingVoucherNos != null && m_objBillFilter.PendingVoucherNos.Replace(" ", "") != "")
                {
                    string[] arrrefs = m_objBillFilter.PendingVoucherNos.Split(new char[] { ',', ';', '|' });
                    List<BillWiseAdjustVouches> BWAdjustRefs = new List<BillWiseAdjustVouches>();
                    for (int i = 0; i < arrrefs.Length; i++)
                    {
                        BWAdjustRefs.Add(new BillWiseAdjustVouches() { VoucherNo = "", Ref = Convert.ToInt64( arrrefs[i]),RefType= (byte)ReferenceType.ByVoucher, Amount = 0 });
                    }
                    m_objBillFilter.BillWiseAdjustVouches = BWAdjustRefs;
                }
            }


            m_iInvoiceDate = iInvoiceDate;

            // The filter takes its body, currency, rate and flag from row 0 only.
            m_objBillFilter.iBodyId = objBreakupByTag[0].iBodyId;
            m_objBillFilter.iCurrencyId = objBreakupByTag[0].iCurrencyId;
            m_objBillFilter.dRate = objBreakupByTag[0].mBAIDConversionRate;
            m_objBillFilter.iFlag = objBreakupByTag[0].iFlag;
            m_objReferenceType = ReferenceType;

            m_arrBreakupByTag = objBreakupByTag;
            m_arrAdjustedReferences = objAdjustedReferences;
            // The selected and previous index are set before AssignARAPTag and RefreshScreenData
            // run: 1 for the index-one families and 0 otherwise.
            if (IsIndexOneVoucherFamily((int)m_iVTType))
            {
                AdjustBillsSelectedIndex = 1;
                iAdjustBillsPreviousIndex = 1;
            }
            else
            {
                AdjustBillsSelectedIndex = 0;
                iAdjustBillsPreviousIndex = 0;
            }
            AssignARAPTag(iCompanyId);

            // Supported for FA Integration (Local Conversion Rate and Tag Managment))
            m_iFATagId = iFATagId;
            // Local-currency handling runs only when preference (4,18) is on and an FA tag id was
            // supplied.
            bUseLocalCurrency = Convert.ToBoolean(objVoucherPopups.GetPreferenceValue(4, 18, ref objDb, iYearId, iCompanyId));
            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                iLocalCurrencyId = objVoucherPopups.GetPreferenceValue(4, 24, ref objDb, iYearId, iCompanyId);
                iFATag = objVoucherPopups.GetPreferenceValue(0, 0, ref objDb, iYearId, iCompanyId);

                // The local currency id is tried in order: preference (4,24), then row 0's id,
                // then the currency returned by GetLocalCurrencyDetails.
                if (iLocalCurrencyId == 0) { iLocalCurrencyId = objBreakupByTag[0].iLocalCurrencyId; }

                m_LocalCurrency = objVoucherPopups.GetLocalCurrencyDetails(iFATag, iFATagId, iLocalCurrencyId, objBreakupByTag[0].iCurrencyId, iInvoiceDate, iCompanyId);

                if (iLocalCurrencyId == 0) { iLocalCurrencyId = m_LocalCurrency.CurrencyId; }

                // A positive local rate on row 0 overrides the looked-up rate and sets the
                // currency id to the one resolved above.
                if (objBreakupByTag[0].mBAIDLocalConversionRate > 0)
                {
                    m_LocalCurrency.ExchangeRate = objBreakupByTag[0].mBAIDLocalConversionRate;
                    m_LocalCurrency.CurrencyId = iLocalCurrencyId;
                }

                m_objBillFilter.iLocalCurrencyId = iLocalCurrencyId;
                m_objBillFilter.dLocalRate = m_LocalCurrency.ExchangeRate;

                // This Additional Sanity Check  is needed to insure Local Currency Id is never zero
                for (int iBreakup = 0; iBreakup < objBreakupByTag.Length; iBreakup++)
                {
                    if (objBreakupByTag[iBreakup].iLocalCurrencyId == 0)
                        objBreakupByTag[iBreakup].iLocalCurrencyId = iLocalCurrencyId;
                }
            }


            // Maintain in base currency
            if (!bMaintainInInvoiceCurrency)
                m_objBillFilter.dRate = 1;


            // when secondary currency is base currency..make it transaction currency
            if (objBreakupByTag[0].iCurrencyId != m_objBillFilter.iBaseCurrencyId)
            {
                DefaultCurrency objDefaultCurrency = objVoucherPopups.GetCurrencyDetails((bMaintainInInvoiceCurrency ? objBreakupByTag[0].iCurrencyId : m_objBillFilter.iBaseCurrencyId), ref objDb, iCompanyId);                
                m_TransactionCurrency.NoofDecimals = objDefaultCurrency.NoofDecimals;
                m_TransactionCurrency.CurrencyId = objBreakupByTag[0].iCurrencyId;
                m_TransactionCurrency.GeneralRoundOff = objDefaultCurrency.GeneralRoundOff;
                m_TransactionCurrency.RoundingType = (RoundingType)objDefaultCurrency.RoundingType;
                m_TransactionCurrency.Symbol = objDefaultCurrency.Symbol;
                if(objBreakupByTag[0].mBAIDConversionRate>0)
                m_TransactionCurrency.ExchangeRate = objBreakupByTag[0].mBAIDConversionRate;
            }
            else
            {               
                // In base currency the transaction currency mirrors the default currency, with
                // rate 1.
                m_TransactionCurrency.NoofDecimals = m_objBillFilter.DefaultCurrency.NoofDecimals;
                m_TransactionCurrency.CurrencyId = m_objBillFilter.DefaultCurrency.CurrencyId;
                m_TransactionCurrency.GeneralRoundOff = m_objBillFilter.DefaultCurrency.GeneralRoundOff;
                m_TransactionCurrency.RoundingType = (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType;
                m_TransactionCurrency.Symbol = m_objBillFilter.DefaultCurrency.Symbol;              
                 m_TransactionCurrency.ExchangeRate=1;
            }

            // If RefreshScreenData sets m_bTagChanged, the method stops before any adjustment and
            // before OK.
            RefreshScreenData(CallingType,iCompanyId);            
            if (m_bTagChanged)
                return;
            if (CallingType == Focus.Transactions.DataStructs.CallingType.FIFO)
            {
                AdjustOnFIFO();
            }
            else if (CallingType == Focus.Transactions.DataStructs.CallingType.UnAdjustedBill || CallingType == Focus.Transactions.DataStructs.CallingType.Others)
            {                
                if (objAdjustedReferences != null)
                {
                    // Any reference of type 2 flagged as the current row switches an
                    // UnAdjustedBill or Others call to FIFO. Distinct().Count() > 0 here just
                    // means at least one such reference exists.
                    if ((from p in objAdjustedReferences.ToArray().Where(p => ((p.iRefType == 2) && (p.CurrentRow == true))) 
                                    select p.iRefType).Distinct().Count() > 0)
                    {
                        CallingType = Focus.Transactions.DataStructs.CallingType.FIFO;
                        AdjustOnFIFO();
                    }
                    else
                    {
                        PickNewRef(CallingType);
                    }
                }
                else
                {
                    PickNewRef(CallingType);
                }
            }
            // Reached after FIFO, PickNewRef, or a calling type that matches none of the branches
            // above, in which case no adjustment method runs first.
            OK();
        }
        /// <summary>
        /// Reads iARAPOptions for the exact voucher type. The value is cut to 16 bits by the ushort
        /// cast. A missing row gives 0, and any exception is logged and also gives 0.
        /// </summary>
        public ReferenceType GetReferenceType(int iVTType, int iCompId)
        {
            string sQry = null;
            ReferenceType iOptions = 0;
            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iCompId);
                sQry = string.Format("Select iARAPOptions from cCore_Vouchers_0  with (ReadUnCommitted) where iVoucherType= {0}", iVTType);
                iOptions = (ReferenceType)(ushort)Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sQry));              
            }
            catch(Exception ex)
            {
                iOptions = 0;
                FConvert.LogFile(string.Format("AutoAdjust{0}.log", System.DateTime.Now.ToString()), string.Format("GetReferenceType:Exception:{0}", ex.ToString()));
            }
            return iOptions;
        }
        /// <summary>
        /// Reads iARAPBillAdj for the exact voucher type, cut to 16 bits. The FIFO default is never
        /// returned: success overwrites it (a missing row gives 0), and a failure is logged and
        /// returns UnAdjustedBill.
        /// </summary>
        public CallingType GetCallingType(int iVTType, int iCompId)
        {
            string sQry = null;
            CallingType iOptions = CallingType.FIFO;
            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iCompId);
                sQry = string.Format("Select iARAPBillAdj from cCore_Vouchers_0  with (ReadUnCommitted) where iVoucherType= {0}", iVTType);
                iOptions = (CallingType)(ushort)Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, sQry));              
            }
            catch(Exception ex)
            {
                iOptions = CallingType.UnAdjustedBill;
                FConvert.LogFile(string.Format("AutoAdjust{0}.log", System.DateTime.Now.ToString()), string.Format("GetCallingType:Exception:{0}", ex.ToString()));
            }
            return iOptions;
        }
    }
}
