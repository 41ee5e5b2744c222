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
    /// What the voucher screens read about saved rows: links (tCore_Links: a base row's value
    /// with bBase, the link rows' values against it by iRefId, the link path of
    /// mCore_LinkPath), the e-mails sent, the rows of batches, bills adjusted, the other
    /// warehouse of transfers, a row's line information, cheques, and tag changes on saved
    /// vouchers.
    /// </summary>
    public partial class Transactions
    {
        /// <summary>The e-mails sent of the voucher, oldest first.</summary>
        public EmailSent[] LoadEmailSent(int iHeaderId, int iCompanyId)
        {
            return Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select E.iId, E.sEmailId, isnull(U.sLoginName, '') sLoginName, E.iDate, E.iTime from tCore_EmailSent E left join mSec_Users U on U.iUserId = E.iUserId where E.iHeaderId = @p0 order by E.iDate, E.iTime", iHeaderId)
                .Rows.Cast<DataRow>().Select(dr => new EmailSent { Id = ToInt(dr[0]), Email = Convert.ToString(dr[1]), SentBy = Convert.ToString(dr[2]), Date = ToInt(dr[3]), Time = ToInt(dr[4]) }).ToArray();
        }

        /// <summary>The link path from one link node to another (0 none).</summary>
        public int GetVoucherLinkId(int iFromLinkId, int iToLinkID, int iCompanyId)
        {
            return ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select isnull(min(iLinkPathId), 0) from mCore_LinkPath_" + Year(iCompanyId) + " where iFromLinkId = @p0 and iToLinkId = @p1", iFromLinkId, iToLinkID));
        }

        /// <summary>
        /// What is left to link of the base row iRefId on the link path: its base value less what
        /// other rows (not iTransId, the row being edited) took of it.
        /// </summary>
        public decimal GetPendingLinkValue(long iRefId, long iTransId, int iLinkPath, int iCompId)
        {
            string y = Year(iCompId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            decimal dBase = ToDec(Scalar(objDb, null, "select isnull(sum(fValue), 0) from tCore_Links_" + y + " where iTransactionId = @p0 and bBase = 1 and (@p1 = 0 or iLinkId = @p1)", iRefId, iLinkPath));
            decimal dUsed = ToDec(Scalar(objDb, null, "select isnull(sum(fValue), 0) from tCore_Links_" + y + " where iRefId = @p0 and bBase = 0 and iTransactionId <> @p1 and (@p2 = 0 or iLinkId = @p2)", iRefId, iTransId, iLinkPath));
            return dBase - dUsed;
        }

        /// <summary>
        /// The base rows of the voucher type still open for the product (or of the voucher number),
        /// each with what is left to link of it (only those with something left, up to the
        /// quantity asked when given).
        /// </summary>
        public DataLink[] LoadLinksData(DataLinkInput objInput, int iCompanyId)
        {
            string y = Year(iCompanyId);
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select L.iTransactionId, H.iVoucherType, H.sVoucherNo, L.iLinkId, L.fValue - isnull((select sum(U.fValue) from tCore_Links_" + y + " U where U.iRefId = L.iTransactionId and U.bBase = 0), 0) fPending from tCore_Links_" + y +
                " L join tCore_Data_" + y + " D on D.iTransactionId = L.iTransactionId join tCore_Header_" + y + " H on H.iHeaderId = D.iHeaderId join tCore_Indta_" + y + " I on I.iBodyId = D.iBodyId where L.bBase = 1 and L.bClosed = 0 and (@p0 = 0 or H.iVoucherType = @p0) and (@p1 = 0 or I.iProduct = @p1) and (@p2 = '' or H.sVoucherNo = @p2) order by H.iDate, L.iTransactionId",
                objInput.VoucherType, objInput.ProductId, objInput.VoucherNo ?? "");
            List<DataLink> lstLinks = new List<DataLink>();
            decimal dLeft = objInput.Quantity;
            foreach (DataRow dr in dt.Rows)
            {
                decimal dPending = ToDec(dr["fPending"]);
                if (dPending <= 0)
                {
                    continue;
                }
                if (objInput.Quantity > 0)
                {
                    if (dLeft <= 0)
                    {
                        break;
                    }
                    dPending = Math.Min(dPending, dLeft);
                    dLeft -= dPending;
                }
                lstLinks.Add(new DataLink { BaseTransactionId = Convert.ToInt64(dr["iTransactionId"]), RefId = Convert.ToInt64(dr["iTransactionId"]), VoucherType = ToInt(dr["iVoucherType"]), VoucherNo = Convert.ToString(dr["sVoucherNo"]), LinkId = ToInt(dr["iLinkId"]), UsedValue = dPending });
            }
            return lstLinks.ToArray();
        }

        /// <summary>
        /// The bills the voucher's rows adjusted: ID the row's transaction id, Name the bill's
        /// voucher number, Tag the amount adjusted (bAmount) or the bill's transaction id.
        /// </summary>
        public IdNamePair[] GetAdjustedBillsNos(int iHeaderId, bool bAmount, int iCompId)
        {
            string y = Year(iCompId);
            return Table(DatabaseWrapper.GetDatabase(iCompId), null, "select B.iTransactionId, BH.sVoucherNo, B.mAmount, B.iRefId from tCore_BillAdjustment_" + y + " B join tCore_Data_" + y + " D on D.iTransactionId = B.iTransactionId join tCore_Data_" + y +
                " BD on BD.iTransactionId = B.iRefId join tCore_Header_" + y + " BH on BH.iHeaderId = BD.iHeaderId where D.iHeaderId = @p0", iHeaderId).Rows.Cast<DataRow>()
                .Select(dr => new IdNamePair(ToInt(dr[0]), Convert.ToString(dr[1]), bAmount ? (object)ToDec(dr[2]) : Convert.ToInt64(dr[3]))).ToArray();
        }

        /// <summary>The warehouse of the other side of each transfer row (its pair in the same voucher), in the rows' order.</summary>
        public int[] GetOtherWarehouse(int[] arrBodyIds, int iCompId)
        {
            string y = Year(iCompId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            return (arrBodyIds ?? new int[0]).Select(iBodyId => ToInt(Scalar(objDb, null, "select top 1 O.iInvTag from tCore_Data_" + y + " D join tCore_Data_" + y + " O on O.iHeaderId = D.iHeaderId and O.iBodyId <> D.iBodyId and O.iSequence = D.iSequence where D.iBodyId = @p0", iBodyId))).ToArray();
        }

        /// <summary>The rows that took stock of the batches.</summary>
        public TransBody[] GetBodyDataByBatchId(long[] arrBatchId, int iCompanyId)
        {
            if (arrBatchId == null || arrBatchId.Length == 0)
            {
                return new TransBody[0];
            }
            string y = Year(iCompanyId);
            List<object> lstValues = new List<object>();
            string strIn = ParameterizedSql.InList(arrBatchId.Cast<object>(), lstValues);
            long[] arrBodyIds = Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select distinct I.iBodyId from tCore_Indta_" + y + " I where I.iBatchId in (" + strIn + ")", lstValues.ToArray())
                .Rows.Cast<DataRow>().Select(dr => Convert.ToInt64(dr[0])).ToArray();
            return arrBodyIds.Length == 0 ? new TransBody[0] : GetBodyData(arrBodyIds, 0, iCompanyId);
        }

        /// <summary>
        /// A row's state: its authorisation, link status (0 open, 1 partly linked, 2 fully linked
        /// or closed), who closed it and when, its base value and what links took of it.
        /// </summary>
        public LineInfo GetLineInfo(long iTransactionId, int iCompanyId)
        {
            string y = Year(iCompanyId);
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompanyId), null, "select H.iAuthStatus, isnull(L.fValue, 0) fBase, isnull(L.bClosed, 0) bClosed, isnull(L.iClosedBy, 0) iClosedBy, isnull(L.iClosedDate, 0) iClosedDate, isnull(L.iClosedTime, 0) iClosedTime, isnull(U.sLoginName, '') sLoginName," +
                " isnull((select sum(C.fValue) from tCore_Links_" + y + " C where C.iRefId = D.iTransactionId and C.bBase = 0), 0) fConsumed from tCore_Data_" + y + " D join tCore_Header_" + y + " H on H.iHeaderId = D.iHeaderId left join tCore_Links_" + y +
                " L on L.iTransactionId = D.iTransactionId and L.bBase = 1 left join mSec_Users U on U.iUserId = L.iClosedBy where D.iTransactionId = @p0", iTransactionId);
            LineInfo objInfo = new LineInfo { TransactionId = iTransactionId };
            if (dt.Rows.Count == 0)
            {
                return objInfo;
            }
            DataRow dr = dt.Rows[0];
            objInfo.AuthStatus = (_AuthStatus)ToInt(dr["iAuthStatus"]);
            objInfo.Base = ToDec(dr["fBase"]);
            objInfo.Consumed = ToDec(dr["fConsumed"]);
            bool bClosed = Convert.ToBoolean(dr["bClosed"]);
            objInfo.LinkStatus = (byte)(bClosed || (objInfo.Base > 0 && objInfo.Consumed >= objInfo.Base) ? 2 : objInfo.Consumed > 0 ? 1 : 0);
            objInfo.ClosedBy = Convert.ToString(dr["sLoginName"]);
            objInfo.CloseDate = ToInt(dr["iClosedDate"]);
            objInfo.CloseTime = new Time(ToInt(dr["iClosedTime"]));
            return objInfo;
        }

        /// <summary>The cheques written on the account: ID the header, Name its voucher number, Tag the cheque number (the used cheques window reads them so).</summary>
        public IdNamePair[] LoadChequeDetails(int iAccountId, int iCompId)
        {
            string y = Year(iCompId);
            return Table(DatabaseWrapper.GetDatabase(iCompId), null, "select distinct H.iHeaderId, H.sVoucherNo, T.sChequeNo from tCore_Header_" + y + " H join tCore_Data_" + y + " D on D.iHeaderId = H.iHeaderId join vCore_TranData_" + y + " T on T.iBodyId = D.iBodyId where isnull(T.sChequeNo, '') <> '' and (D.iCode = @p0 or D.iBookNo = @p0) and H.bCancelled = 0", iAccountId)
                .Rows.Cast<DataRow>().Select(dr => new IdNamePair(ToInt(dr[0]), Convert.ToString(dr[1]), Convert.ToString(dr[2]))).ToArray();
        }

        /// <summary>
        /// Whether the cheque of the bank can be returned: it was issued (or, from a payment,
        /// received) on a voucher not cancelled, and was not returned yet.
        /// </summary>
        public bool CanReturnCheque(int iBank, string strCheque, bool bCallFromPmt, int iCompanyId)
        {
            string y = Year(iCompanyId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            int iUsed = ToInt(Scalar(objDb, null, "select count(*) from tCore_Header_" + y + " H join tCore_Data_" + y + " D on D.iHeaderId = H.iHeaderId where H.sChequeNo = @p1 and H.bCancelled = 0 and (" + (bCallFromPmt ? "D.iBookNo" : "D.iCode") + " = @p0)", iBank, strCheque ?? ""));
            int iReturned = ToInt(Scalar(objDb, null, "select count(*) from tCore_ReturnedCheques where iBankId = @p0 and sChequeNo = @p1", iBank, strCheque ?? ""));
            return iUsed > 0 && iReturned == 0;
        }

        private static string TagColumn(byte iTagType)
        {
            // 0 the FA tag, 1 the inventory tag of the rows.
            return iTagType == 0 ? "iFaTag" : "iInvTag";
        }

        /// <summary>Whether the tag can be given to saved vouchers: it exists and is not a group.</summary>
        public bool CanChangeTag(byte iTagType, int iNewTagId, int iCompId)
        {
            return ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "select count(*) from mCore_Tags where iMasterId = @p0 and iTagType = @p1 and isnull(bGroup, 0) = 0", iNewTagId, iTagType)) > 0;
        }

        /// <summary>Gives the rows of saved vouchers that carry the old tag the new one; true when the tag may be given.</summary>
        public bool ChangeTag(byte iTagType, int iNewTagId, int iOldTagId, int iLoginId, int iCompId)
        {
            if (!CanChangeTag(iTagType, iNewTagId, iCompId))
            {
                return false;
            }
            string strCol = TagColumn(iTagType);
            Execute(DatabaseWrapper.GetDatabase(iCompId), null, "update tCore_Data_" + Year(iCompId) + " set " + strCol + " = @p0 where " + strCol + " = @p1", iNewTagId, iOldTagId);
            return true;
        }
    }
}
