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
    /// The pending-bill adjustments the service (029) asks for outside IVoucherPopups: the bills
    /// given vouchers raised, and a new reference set off against another reference.
    /// </summary>
    public partial class VoucherPopups
    {
        /// <summary>
        /// The references the given vouchers raised (by header id, or by voucher number where the
        /// id is 0) that are not settled: each with what is left of it once every row against it is
        /// added, oldest due first.
        /// </summary>
        public BillAdjustment[] LoadAdjustmentsForPendingBills(string[] strPendingVoucherNos, int[] iHeaderId, int iCompId, int iLoginId)
        {
            byte iYearId = (byte)FConvert.GetYearId(iCompId);
            string y = "_" + iYearId;
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            List<object> lstHeaders = new List<object>();
            List<object> lstNumbers = new List<object>();
            int iCount = Math.Max(iHeaderId == null ? 0 : iHeaderId.Length, strPendingVoucherNos == null ? 0 : strPendingVoucherNos.Length);
            for (int i = 0; i < iCount; i++)
            {
                if (iHeaderId != null && i < iHeaderId.Length && iHeaderId[i] > 0)
                    lstHeaders.Add(iHeaderId[i]);
                else if (strPendingVoucherNos != null && i < strPendingVoucherNos.Length)
                    lstNumbers.Add(strPendingVoucherNos[i] ?? "");
            }
            if (lstHeaders.Count + lstNumbers.Count == 0)
                return new BillAdjustment[0];
            List<object> lstValues = new List<object>();
            string strWhere = string.Join(" or ", new[] { lstHeaders.Count > 0 ? "H.iHeaderId in (" + InList(lstHeaders, lstValues) + ")" : null,
                lstNumbers.Count > 0 ? "H.sVoucherNo in (" + InList(lstNumbers, lstValues) + ")" : null }.Where(p => p != null));
            string strSql = PendingReferencesSql(y, "", "(" + strWhere + ")");
            DataTable dt = Table(objDb, null, strSql, lstValues.ToArray());
            BillFilter objFilter = new BillFilter();
            return dt.Rows.Cast<DataRow>().Select(dr => ToBill(dr, objFilter, ToInt(dr["iCode"]), iYearId)).ToArray();
        }

        /// <summary>
        /// Sets the new reference NewRefId off against the reference AgainstRefId by AdjustedBaseAmt
        /// (base currency): the new reference's row gets a row against each of the two references
        /// (type 2) that brings what is left of it that much nearer to nothing, its bill-currency
        /// amount at the rate of what is left. Both in one database transaction; 1 when done, else 0
        /// with the error.
        /// </summary>
        public int AdjustNewReferences(NewReferences objNewReferences, ref string strErrorMessage, int iCompId)
        {
            string y = FConvert.GetSuffix(iCompId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            string strPending = "select R.iBodyId, R.iCode, (select sum(A.mAmount) from tCore_Refrn" + y + " A where A.iRef = R.iRef) mPending," +
                " (select sum(A.mBaseAmount) from tCore_Refrn" + y + " A where A.iRef = R.iRef) mPendingBase from tCore_Refrn" + y + " R where R.iRef = @p0 and R.iRefType <= 1";
            DataTable dtNew = Table(objDb, null, strPending, objNewReferences.NewRefId);
            DataTable dtAgainst = Table(objDb, null, strPending, objNewReferences.AgainstRefId);
            if (dtNew.Rows.Count == 0 || dtAgainst.Rows.Count == 0)
            {
                strErrorMessage = "Reference not found";
                return 0;
            }
            int iBodyId = ToInt(dtNew.Rows[0]["iBodyId"]);
            int iCode = ToInt(dtNew.Rows[0]["iCode"]);
            string strError = InTransaction(objDb, objTran =>
            {
                foreach (KeyValuePair<long, DataRow> objRef in new[] { new KeyValuePair<long, DataRow>(objNewReferences.NewRefId, dtNew.Rows[0]), new KeyValuePair<long, DataRow>(objNewReferences.AgainstRefId, dtAgainst.Rows[0]) })
                {
                    decimal[] arrRow = AdjustmentRow(ToDec(objRef.Value["mPending"]), ToDec(objRef.Value["mPendingBase"]), objNewReferences.AdjustedBaseAmt);
                    Execute(objDb, objTran, "insert into tCore_Refrn" + y + " (iRef, iBodyId, iRefType, iDueDate, iCode, mAmount, mBaseAmount) values (@p0, @p1, 2, 0, @p2, @p3, @p4)",
                        objRef.Key, iBodyId, iCode, arrRow[0], arrRow[1]);
                }
            });
            if (strError.Length > 0)
            {
                strErrorMessage = strError;
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// The row against a reference that settles dAdjustBase (base currency) of what is left of it
        /// (dPending in its currency, dPendingBase in the base one): the opposite sign of what is
        /// left, the bill-currency amount at the rate of what is left. {bill currency, base}.
        /// </summary>
        private static decimal[] AdjustmentRow(decimal dPending, decimal dPendingBase, decimal dAdjustBase)
        {
            decimal dBase = dPendingBase < 0 ? dAdjustBase : -dAdjustBase;
            decimal dAmount = dPendingBase != 0 ? dBase * dPending / dPendingBase : dBase;
            return new[] { dAmount, dBase };
        }

        /// <summary>
        /// The reservations held on each requested line's product in its warehouse (every
        /// warehouse when the line names none): per reserving and requesting row, what is left
        /// reserved once releases are taken off, with its batch and due date.
        /// </summary>
        public Reservations[] GetProductDetailsForReserveStock(Reservations[] objReservations, int iCompanyId)
        {
            string y = FConvert.GetSuffix(iCompanyId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            List<Reservations> lstResult = new List<Reservations>();
            foreach (Reservations objLine in objReservations ?? new Reservations[0])
            {
                DataTable dt = Table(objDb, null, "select R.iTransactionId, R.iReqTransactionId, R.iInvTag, max(R.iBatchId) iBatchId, max(R.iDueDate) iDueDate," +
                    " sum(case when R.bReserveOrRelease = 0 then R.fQuantity else -R.fQuantity end) fLeft from tCore_ReservedStock" + y + " R" +
                    " where R.iProductId = @p0 and (@p1 = 0 or R.iInvTag = @p1) group by R.iTransactionId, R.iReqTransactionId, R.iInvTag" +
                    " having sum(case when R.bReserveOrRelease = 0 then R.fQuantity else -R.fQuantity end) <> 0", objLine.ProductId, objLine.InvTagId);
                foreach (DataRow dr in dt.Rows)
                {
                    int iDueDate = ToInt(dr["iDueDate"]);
                    lstResult.Add(new Reservations(objLine)
                    {
                        iTransactionId = Convert.ToInt64(dr["iTransactionId"]),
                        ReqTransactionId = Convert.ToInt64(dr["iReqTransactionId"]),
                        InvTagId = ToInt(dr["iInvTag"]),
                        BatchId = Convert.ToInt64(dr["iBatchId"]),
                        DueDate = iDueDate == 0 ? null : new Date(iDueDate, m_objCalType),
                        Quantity = ToDec(dr["fLeft"])
                    });
                }
            }
            return lstResult.ToArray();
        }
    }
}
