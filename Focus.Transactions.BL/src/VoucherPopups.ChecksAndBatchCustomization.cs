using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Members of the voucher popups that the service (029) and 008's PDC conversion call outside
    /// IVoucherPopups: names, reference balances, what may still change on a voucher, serials' and
    /// batches' dates, the batch popup's fields, letters of credit and payment terms for the
    /// reports, reservations by date and references carried into a later year.
    /// </summary>
    public partial class VoucherPopups
    {
        /// <summary>The account's name (mCore_Account); empty when there is none.</summary>
        public string GetCustomerName(int iCustomerId, int iCompId)
        {
            return Convert.ToString(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "select sName from mCore_Account where iMasterId = @p0", iCustomerId));
        }

        /// <summary>
        /// What is left of the references the voucher's rows raised (new or on account): each
        /// reference's rows added up, every voucher's rows against it included.
        /// </summary>
        public decimal GetRefrenceBalanceAmount(int iHeaderId, int iCompId)
        {
            string y = FConvert.GetSuffix(iCompId);
            return ToDec(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "select isnull(sum(A.mAmount), 0) from tCore_Refrn" + y + " A where A.iRef in (select R.iRef from tCore_Refrn" + y + " R join tCore_Data" + y +
                " D on D.iBodyId = R.iBodyId where D.iHeaderId = @p0 and R.iRefType in (0, 1))", iHeaderId));
        }

        /// <summary>
        /// The currency of a voucher (bCurrInHeader: iId its header) or of a row (iId its body) may
        /// change only while no other voucher has adjusted the references it raised.
        /// </summary>
        public bool CanChangeCurrency(int iId, bool bCurrInHeader, int iCompId)
        {
            string y = FConvert.GetSuffix(iCompId);
            return ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "select count(*) from tCore_Refrn" + y + " R join tCore_Data" + y + " D on D.iBodyId = R.iBodyId join tCore_Refrn" + y +
                " A on A.iRef = R.iRef and A.iRefType = 2 and A.iBodyId <> R.iBodyId where R.iRefType in (0, 1) and (case when @p1 = 1 then D.iHeaderId else D.iBodyId end) = @p0", iId, bCurrInHeader)) == 0;
        }

        /// <summary>
        /// Rows ("1,2,3") may be suspended while no other voucher takes from them through a link
        /// and no other voucher has adjusted the references they raised.
        /// </summary>
        public bool CanbeSuspended(string strBodyIds, int iCompId)
        {
            List<object> lstIds = BodyIds(strBodyIds);
            if (lstIds.Count == 0)
                return true;
            string y = FConvert.GetSuffix(iCompId);
            List<object> lstValues = new List<object>();
            string strIn = InList(lstIds, lstValues);
            return ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "select (select count(*) from tCore_Links" + y + " L join tCore_Data" + y + " D on D.iTransactionId = L.iRefId where D.iBodyId in (" + strIn + "))" +
                " + (select count(*) from tCore_Refrn" + y + " R join tCore_Refrn" + y + " A on A.iRef = R.iRef and A.iRefType = 2 and A.iBodyId <> R.iBodyId where R.iRefType in (0, 1) and R.iBodyId in (" + strIn + "))", lstValues.ToArray())) == 0;
        }

        /// <summary>
        /// For an inward row (bIsInword) the vouchers that took its serials out, for an outward row
        /// those that brought them in: ID the voucher's date, Name its number, Tag the serial.
        /// </summary>
        public List<IdNamePair> CheckRMAOutwordDateAndVoucherNo(int iBodyId, bool bIsInword, int iCompId)
        {
            string y = FConvert.GetSuffix(iCompId);
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select R2.sRmaNo, H.iDate, H.sVoucherNo from tCore_Rma" + y + " R join tCore_Indta" + y + " I on I.iBodyId = R.iBodyId" +
                " join tCore_Rma" + y + " R2 on R2.sRmaNo = R.sRmaNo and R2.iBodyId <> R.iBodyId join tCore_Indta" + y + " I2 on I2.iBodyId = R2.iBodyId and I2.iProduct = I.iProduct" +
                " join tCore_Data" + y + " D on D.iBodyId = R2.iBodyId join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId where R.iBodyId = @p0 and H.bCancelled = 0 and (case when @p1 = 1 then -1 else 1 end) * I2.fQuantity > 0" +
                " order by H.iDate, H.sVoucherNo", iBodyId, bIsInword);
            return dt.Rows.Cast<DataRow>().Select(dr => new IdNamePair(ToInt(dr["iDate"]), Convert.ToString(dr["sVoucherNo"]), Convert.ToString(dr["sRmaNo"]))).ToList();
        }

        /// <summary>
        /// The batches that came in (their first row's voucher) after the document's date, which
        /// such a document cannot use: ID the batch, Name its number.
        /// </summary>
        public List<LongIdNamePair> ValidateBatchProcureDate(long[] arrBatchId, int iDocDate, int iCompId)
        {
            if (arrBatchId == null || arrBatchId.Length == 0)
                return new List<LongIdNamePair>();
            string y = FConvert.GetSuffix(iCompId);
            List<object> lstValues = new List<object> { iDocDate };
            string strIn = InList(arrBatchId.Cast<object>(), lstValues);
            return Table(DatabaseWrapper.GetDatabase(iCompId), null, "select B.iBatchId, B.sBatchNo from tCore_Batch" + y + " B join tCore_Data" + y + " D on D.iBodyId = B.iBodyId join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId" +
                " where B.iBatchId in (" + strIn + ") and B.iBodyId = (select min(B2.iBodyId) from tCore_Batch" + y + " B2 where B2.iBatchId = B.iBatchId) and H.iDate > @p0", lstValues.ToArray())
                .Rows.Cast<DataRow>().Select(dr => new LongIdNamePair(Convert.ToInt64(dr["iBatchId"]), Convert.ToString(dr["sBatchNo"]))).ToList();
        }

        /// <summary>
        /// The fields a popup of the kind shows (iType 1: the batch popup), replacing those saved
        /// before (cCore_BatchCustomization, a table no source names: ID the field, Name its caption).
        /// </summary>
        public bool SaveBatchCustomization(IdNamePair[] arrBatchFields, int iCompId, int iType)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            return InTransaction(objDb, objTran =>
            {
                Execute(objDb, objTran, "delete from cCore_BatchCustomization where iType = @p0", iType);
                for (int i = 0; arrBatchFields != null && i < arrBatchFields.Length; i++)
                    Execute(objDb, objTran, "insert into cCore_BatchCustomization (iType, iFieldId, sCaption, iPosition) values (@p0, @p1, @p2, @p3)", iType, arrBatchFields[i].ID, arrBatchFields[i].Name ?? "", i);
            }) == "";
        }

        /// <summary>The batch popup's fields in their order (see SaveBatchCustomization).</summary>
        public IdNamePair[] LoadBatchCustomization(int iCompId)
        {
            return Table(DatabaseWrapper.GetDatabase(iCompId), null, "select iFieldId, sCaption from cCore_BatchCustomization where iType = 1 order by iPosition")
                .Rows.Cast<DataRow>().Select(dr => new IdNamePair(ToInt(dr["iFieldId"]), Convert.ToString(dr["sCaption"]))).ToArray();
        }

        /// <summary>
        /// The letters of credit numbered strVoucherNo (mCore_LetterOfCredit, not deleted: status 5
        /// marks a deleted one), one entry each; LCDetailsForReport has no members that any caller reads.
        /// </summary>
        public List<LCDetailsForReport> GetLCDetails(string strVoucherNo, int iCompanyId)
        {
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select iLetterOfCreditId from mCore_LetterOfCredit where iStatusID <> 5 and sVoucherNo = @p0", strVoucherNo ?? "");
            return dt.Rows.Cast<DataRow>().Select(dr => new LCDetailsForReport()).ToList();
        }

        /// <summary>
        /// The payment term (mCore_PaymentTerms), one entry when it exists; PaymentTermForReport has
        /// no members that any caller reads.
        /// </summary>
        public List<PaymentTermForReport> GetPaymentTermDetails(int iPaymentTerms, int iCompanyId)
        {
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select iPaymentTermId from mCore_PaymentTerms where iPaymentTermId = @p0", iPaymentTerms);
            return dt.Rows.Cast<DataRow>().Select(dr => new PaymentTermForReport()).ToList();
        }

        /// <summary>
        /// Removes the reservations (and their releases) due up to the date; the number removed, 0
        /// with the error on a failure.
        /// </summary>
        public int DeleteReservationWithDate(int iDate, ref int iErrorNo, ref string strErrorMsg, int iCompanyId)
        {
            try
            {
                return Execute(DatabaseWrapper.GetDatabase(iCompanyId), null, "delete from tCore_ReservedStock" + FConvert.GetSuffix(iCompanyId) + " where iDueDate > 0 and iDueDate <= @p0", iDate);
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// A voucher posted in a year already closed (its PDC converted there) raised references
        /// the later year iYear must carry: its new and on-account reference rows are written into
        /// that year's table (tCore_Refrn_{iYear}), with bReplace those carried before replaced, in
        /// the caller's database; false with the error on a failure.
        /// </summary>
        public bool SaveReferencesOnCompanyClosing(int iHeaderId, int iYear, bool bReplace, ref Database objDb, ref string strErrorMsg, int iCompanyId)
        {
            if (objDb == null)
                objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string y = FConvert.GetSuffix(iCompanyId);
            string strTo = "tCore_Refrn_" + iYear;
            try
            {
                string strRows = " from tCore_Refrn" + y + " R join tCore_Data" + y + " D on D.iBodyId = R.iBodyId where D.iHeaderId = @p0 and R.iRefType in (0, 1)";
                if (bReplace)
                    Execute(objDb, null, "delete from " + strTo + " where iRef in (select R.iRef" + strRows + ")", iHeaderId);
                Execute(objDb, null, "insert into " + strTo + " (iRef, iBodyId, iRefType, iDueDate, mAmount, mBaseAmount) select R.iRef, R.iBodyId, R.iRefType, R.iDueDate, R.mAmount, R.mBaseAmount" + strRows, iHeaderId);
                return true;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
        }
    }
}
