using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.BL;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// The look-ups behind a voucher's popups that the business logic itself calls: preferences,
    /// currencies, the pending bills of an account (tCore_Refrn_{year}: a reference's rows, type 0
    /// new / 1 on account / 2 against, amounts in the bill's currency (mAmount) and the base one
    /// (mBaseAmount)) and the vouchers that adjusted them.
    /// </summary>
    public partial class VoucherPopups
    {
        /// <summary>
        /// Preferences a popup reads by name (no source gives their field ids: numbered in order).
        /// </summary>
        public enum Preference
        {
            AutoAdjustToZero
        }

        public CalendarType m_objCalType;

        /// <summary>Bills are loaded with their BillBaseInfo when set.</summary>
        public bool m_bBillBaseInfo;

        #region Preferences, masters and currencies

        /// <summary>
        /// A preference value (cCore_PreferenceVal_{year}, category and field); 0 when not set.
        /// </summary>
        public int GetPreferenceValue(int iCategory, int iFieldId, ref Database objDb, byte iYearId, int iCompanyId)
        {
            if (objDb == null)
                objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return ToInt(Scalar(objDb, null, "select iValue from cCore_PreferenceVal_" + iYearId + " where iCategory = @p0 and iFieldId = @p1", iCategory, iFieldId));
        }

        /// <summary>The master type's table (cCore_MasterDef); empty when the type is unknown.</summary>
        public string GetMasterTableName(ref Database objDb, int iMasterTypeId, int iCompanyId)
        {
            string strError = "";
            return new MasterCommon(iCompanyId).GetMasterNameByMasterTypeId(iMasterTypeId, iCompanyId, ref strError);
        }

        /// <summary>The currency's rounding (mCore_Currency).</summary>
        public DefaultCurrency GetCurrencyDetails(int iCurrencyId, ref Database objDb, int iCompanyId)
        {
            if (objDb == null)
                objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            DefaultCurrency objCurrency = new DefaultCurrency { CurrencyId = iCurrencyId };
            DataTable dt = Table(objDb, null, "select iNoOfDecimals, fGeneralRoundOff, iRoundingType, sSymbol from mCore_Currency where iCurrencyId = @p0", iCurrencyId);
            if (dt.Rows.Count > 0)
            {
                objCurrency.NoofDecimals = ToInt(dt.Rows[0]["iNoOfDecimals"]);
                objCurrency.GeneralRoundOff = ToDec(dt.Rows[0]["fGeneralRoundOff"]);
                objCurrency.RoundingType = ToInt(dt.Rows[0]["iRoundingType"]);
                objCurrency.Symbol = Convert.ToString(dt.Rows[0]["sSymbol"]);
            }
            return objCurrency;
        }

        /// <summary>
        /// The local currency a bill of the given currency is kept in on the date: the one asked
        /// for, else the bill's own; its rounding and the rate that turns the bill's currency into
        /// it (fCore_GetCurrencyRate(to, from, date)).
        /// </summary>
        public LocalCurrency GetLocalCurrencyDetails(int iFATag, int iFATagId, int iLocalCurrencyId, int iCurrencyId, long iInvoiceDate, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            int iLocal = iLocalCurrencyId != 0 ? iLocalCurrencyId : iCurrencyId;
            DefaultCurrency objCurrency = GetCurrencyDetails(iLocal, ref objDb, iCompanyId);
            decimal dRate = iLocal == iCurrencyId ? 1 : ToDec(Scalar(objDb, null, "select dbo.fCore_GetCurrencyRate(@p0, @p1, @p2)", iLocal, iCurrencyId, iInvoiceDate));
            return new LocalCurrency
            {
                CurrencyId = iLocal,
                ExchangeRate = dRate == 0 ? 1 : dRate,
                GeneralRoundOff = objCurrency.GeneralRoundOff,
                RoundingType = (RoundingType)objCurrency.RoundingType,
                NoofDecimals = objCurrency.NoofDecimals,
                Symbol = objCurrency.Symbol
            };
        }

        /// <summary>A form's preference by name (category: the form, field: the preference).</summary>
        public int GetPreferenceValue(FormControls.FormName eForm, Preference ePreference, ref Database objDb, byte iYearId, int iCompanyId)
        {
            return GetPreferenceValue((int)eForm, (int)ePreference, ref objDb, iYearId, iCompanyId);
        }

        #endregion

        #region Bills

        /// <summary>The pending bills of the filter's account (see LoadBillAdjustmentsInternal).</summary>
        public BillAdjustment[] LoadBillAdjustments(BillFilter objFilter, int iCompId, int iLoginId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            return LoadBillAdjustmentsInternal(objFilter, FConvert.GetYearId(iCompId), ref objDb, 0, iCompId, iLoginId);
        }

        /// <summary>The pending bills of a customer, of every date and currency, for its credit profile (ageing).</summary>
        public BillAdjustment[] LoadBillAdjustmentForCreditManagement(int iCustomerId, int iCompId, int iLoginId)
        {
            return LoadBillAdjustments(new BillFilter { iCustomerId = iCustomerId }, iCompId, iLoginId);
        }

        /// <summary>
        /// The references of the filter's account that are not settled: each reference's new or
        /// on-account row (its voucher, date, due date, currency and original amounts) with what is
        /// left of it once every row against it is added (rows of the filter's own voucher left out,
        /// so that an edited voucher sees its bills as before it), up to the filter's date, in the
        /// filter's currency when it names one, of the voucher a body id names when iBodyId is set.
        /// iReference, when set, loads that reference alone.
        /// </summary>
        public BillAdjustment[] LoadBillAdjustmentsInternal(BillFilter objFilter, byte iYearId, ref Database objDb, long iReference, int iCompId, int iLoginId)
        {
            if (objDb == null)
                objDb = DatabaseWrapper.GetDatabase(iCompId);
            string y = "_" + iYearId;
            string strSql = PendingReferencesSql(y, "R2.iCode = @p0 and H2.iHeaderId <> @p1 and ", "R.iCode = @p0 and H.iHeaderId <> @p1" +
                " and (@p2 = 0 or H.iDate <= @p2) and (@p3 = 0 or D.iCurrencyId = @p3) and (@p4 = 0 or R.iRef = @p4) and (@p5 = 0 or R.iBodyId = @p5)");
            DataTable dt = Table(objDb, null, strSql, objFilter.iCustomerId, objFilter.iHeaderId, objFilter.iDate, objFilter.FilterOnCurrencyId, iReference, objFilter.bHeaderId ? 0 : objFilter.iBodyId);
            List<BillAdjustment> lstBills = new List<BillAdjustment>();
            foreach (DataRow dr in dt.Rows)
            {
                lstBills.Add(ToBill(dr, objFilter, objFilter.iCustomerId, iYearId));
            }
            return lstBills.ToArray();
        }

        /// <summary>
        /// The references not settled (new or on-account rows of live vouchers with something left
        /// once every live row against them is added), oldest due first: strPendingWhere ("... and ")
        /// narrows the rows added, strWhere the references.
        /// </summary>
        private static string PendingReferencesSql(string y, string strPendingWhere, string strWhere)
        {
            return "select R.iRef, R.iBodyId, R.iRefType, R.iDueDate, R.iCode, R.mAmount, R.mBaseAmount, H.sVoucherNo, H.iDate, H.iHeaderId, D.iCurrencyId, D.fExchangeRate, D.iFaTag," +
                " P.mPending, P.mPendingBase from tCore_Refrn" + y + " R join tCore_Data" + y + " D on D.iBodyId = R.iBodyId join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId" +
                " join (select R2.iRef, sum(R2.mAmount) mPending, sum(R2.mBaseAmount) mPendingBase from tCore_Refrn" + y + " R2 join tCore_Data" + y + " D2 on D2.iBodyId = R2.iBodyId" +
                " join tCore_Header" + y + " H2 on H2.iHeaderId = D2.iHeaderId where " + strPendingWhere + "H2.bSuspended = 0 and H2.bCancelled = 0 group by R2.iRef) P on P.iRef = R.iRef" +
                " where R.iRefType <= 1 and P.mPending <> 0 and H.bSuspended = 0 and H.bCancelled = 0 and " + strWhere +
                " order by R.iDueDate, H.iDate, R.iRef";
        }

        /// <summary>
        /// A pending reference row (its new or on-account row and what is left of it) as a bill of
        /// the account iAccount.
        /// </summary>
        private static BillAdjustment ToBill(DataRow dr, BillFilter objFilter, int iAccount, byte iYearId)
        {
            decimal dPending = ToDec(dr["mPending"]);
            decimal dPendingBase = ToDec(dr["mPendingBase"]);
            decimal dRate = dPending != 0 ? dPendingBase / dPending : ToDec(dr["fExchangeRate"]);
            BillAdjustment objBill = new BillAdjustment
            {
                iRef = Convert.ToInt64(dr["iRef"]),
                iBodyId = ToInt(dr["iBodyId"]),
                iRefType = (byte)ToInt(dr["iRefType"]),
                sReference = Convert.ToString(dr["sVoucherNo"]),
                sBillNo = Convert.ToString(dr["sVoucherNo"]),
                dDueDate = ToInt(dr["iDueDate"]),
                dDocDate = ToInt(dr["iDate"]),
                iCode = iAccount,
                iAccount = iAccount,
                iTag = ToInt(dr["iFaTag"]),
                iCurrencyId = ToInt(dr["iCurrencyId"]),
                iMasterTypeId = objFilter.iMasterTypeId,
                mBATDBillCurrency = dPending,
                mBATDBaseCurrency = dPendingBase,
                mBATDConversionRate = dRate,
                mNativeCurrency = dPending,
                mNativeExchangeRate = dRate,
                OriginalAmountTC = ToDec(dr["mAmount"]),
                OriginalAmount = ToDec(dr["mBaseAmount"]),
                NegetiveAmount = dPendingBase < 0,
                iYearId = iYearId,
                iFlag = objFilter.iFlag
            };
            return objBill;
        }

        /// <summary>
        /// The vouchers that adjusted the given references (their rows against them, type 2), with
        /// the amounts in the bill's currency and the base one and the exchange difference; the
        /// row iBodyId names (its callers hand a row's body id, or 0) is left out.
        /// </summary>
        public AdjustedVouchers[] GetAdjustedVouchers(long[] arrRef, int iBodyId, int iCompId)
        {
            if (arrRef == null || arrRef.Length == 0)
                return new AdjustedVouchers[0];
            string y = FConvert.GetSuffix(iCompId);
            object[] arrValues = new object[arrRef.Length + 1];
            arrValues[0] = iBodyId;
            for (int i = 0; i < arrRef.Length; i++)
                arrValues[i + 1] = arrRef[i];
            string strIn = string.Join(", ", Enumerable.Range(1, arrRef.Length).Select(i => "@p" + i));
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select R.iRef, H.iHeaderId, H.sVoucherNo, sum(R.mAmount) mAmount, sum(R.mBaseAmount) mBaseAmount, sum(isnull(R.mExchangeDiff, 0)) mExchangeDiff" +
                " from tCore_Refrn" + y + " R join tCore_Data" + y + " D on D.iBodyId = R.iBodyId join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId" +
                " where R.iRefType = 2 and R.iBodyId <> @p0 and H.bCancelled = 0 and R.iRef in (" + strIn + ") group by R.iRef, H.iHeaderId, H.sVoucherNo", arrValues);
            return dt.Rows.Cast<DataRow>().Select(dr => new AdjustedVouchers
            {
                iRef = Convert.ToInt64(dr["iRef"]),
                HeaderId = ToInt(dr["iHeaderId"]),
                VoucherNo = Convert.ToString(dr["sVoucherNo"]),
                Amount = ToDec(dr["mAmount"]),
                AdjustedAmount = ToDec(dr["mBaseAmount"]),
                ExchangeDiff = ToDec(dr["mExchangeDiff"])
            }).ToArray();
        }

        /// <summary>
        /// The fewest instalments a bill's row may be split into: as many as it has instalments
        /// (new references) that other vouchers have adjusted already.
        /// </summary>
        public int CheckMinimumInstallments(int iBodyId, int iCompanyId)
        {
            string y = FConvert.GetSuffix(iCompanyId);
            return ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select count(distinct R.iRef) from tCore_Refrn" + y + " R where R.iBodyId = @p0 and R.iRefType = 0" +
                " and exists (select 1 from tCore_Refrn" + y + " A where A.iRef = R.iRef and A.iRefType = 2)", iBodyId));
        }

        #endregion

        #region Reservations

        /// <summary>
        /// What the voucher's rows hold reserved (tCore_ReservedStock_{year}, as Transactions
        /// records it): per reserving row and requesting row, the quantity reserved less what was
        /// released, with the product, warehouse and the voucher's number.
        /// </summary>
        public ReservedDetails[] GetReservedStock(int iHeaderId, int iCompId)
        {
            string y = FConvert.GetSuffix(iCompId);
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select R.iTransactionId, R.iReqTransactionId, R.iProductId, R.iInvTag, H.sVoucherNo," +
                " sum(case when R.bReserveOrRelease = 0 then R.fQuantity else 0 end) fReserved, sum(case when R.bReserveOrRelease = 0 then R.fQuantity else -R.fQuantity end) fLeft" +
                " from tCore_ReservedStock" + y + " R join tCore_Data" + y + " D on D.iTransactionId = R.iTransactionId join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId" +
                " where D.iHeaderId = @p0 group by R.iTransactionId, R.iReqTransactionId, R.iProductId, R.iInvTag, H.sVoucherNo", iHeaderId);
            return dt.Rows.Cast<DataRow>().Select(dr => new ReservedDetails
            {
                iTransactionId = Convert.ToInt64(dr["iTransactionId"]),
                ReqTransactionId = Convert.ToInt64(dr["iReqTransactionId"]),
                ProductId = ToInt(dr["iProductId"]),
                iInvTagId = ToInt(dr["iInvTag"]),
                ReferenceNo = Convert.ToString(dr["sVoucherNo"]),
                OriginalQty = ToDec(dr["fReserved"]),
                ReservedQty = ToDec(dr["fLeft"]),
                YearId = FConvert.GetYearId(iCompId)
            }).ToArray();
        }

        /// <summary>
        /// Cancels the reservations the given rows hold: their reservation and release entries go,
        /// in one database transaction; on a failure nothing is removed and the error comes back.
        /// </summary>
        public bool CancelReservation(long[] arrTransactionId, int iCompId, ref int iErrorNo, ref string strErrorMsg)
        {
            if (arrTransactionId == null || arrTransactionId.Length == 0)
                return true;
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            string strIn = string.Join(", ", Enumerable.Range(0, arrTransactionId.Length).Select(i => "@p" + i));
            string strError = InTransaction(objDb, objTran =>
            {
                Execute(objDb, objTran, "delete from tCore_ReservedStock" + FConvert.GetSuffix(iCompId) + " where iTransactionId in (" + strIn + ")", arrTransactionId.Cast<object>().ToArray());
            });
            if (strError == "")
                return true;
            iErrorNo = -1;
            strErrorMsg = strError;
            return false;
        }

        #endregion
    }
}
