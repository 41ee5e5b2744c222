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
    /// Links to base documents and batch checks that the service (029) asks for outside
    /// IVoucherPopups (tCore_Links_{year}: what a row took of a base row through a link).
    /// </summary>
    public partial class VoucherPopups
    {
        /// <summary>The pending rows of the base voucher numbered sVoucherNo for the link between the two voucher types (see LoadLinkData).</summary>
        public Links[] GetLinkData(int iBaseVoucherType, int iLinkVoucherType, string sVoucherNo, int iLinkField, int iDate, int iCompId)
        {
            string y = FConvert.GetSuffix(iCompId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            int iHeaderId = ToInt(Scalar(objDb, null, "select iHeaderId from tCore_Header" + y + " where iVoucherType = @p0 and sVoucherNo = @p1", iBaseVoucherType, sVoucherNo ?? ""));
            if (iHeaderId == 0)
                return new Links[0];
            int iLinkId = ToInt(Scalar(objDb, null, "select top 1 iLinkId from tCore_Links" + y + " where iVoucherType = @p0", iLinkVoucherType));
            return LoadLinkData(iLinkId, iBaseVoucherType, iLinkVoucherType, iLinkField, iDate, null, new[] { iHeaderId }, false, iCompId, 0);
        }

        /// <summary>
        /// Every row taken through the link, closed or not: the taking row, its voucher's date and
        /// number, the base row it took from and how much.
        /// </summary>
        public Links[] GetAllLinkData(int iLinkId, int iCompId)
        {
            return LinkRows(" where L.iLinkId = @p0", iCompId, iLinkId);
        }

        /// <summary>What the rows took of one base row through the link, added up (null when nothing was taken).</summary>
        public Links GetExhaustedLinkData(long iTransactionId, int iLinkId, int iCompId)
        {
            Links[] arrTaken = LinkRows(" where L.iLinkId = @p0 and L.iRefId = @p1", iCompId, iLinkId, iTransactionId);
            if (arrTaken.Length == 0)
                return null;
            return new Links { TransactionId = iTransactionId, RefId = iTransactionId, YearId = FConvert.GetYearId(iCompId), Value = arrTaken.Sum(l => l.Value), Suspended = arrTaken.Sum(l => l.Suspended), IsClosed = arrTaken.Any(l => l.IsClosed) };
        }

        private Links[] LinkRows(string strWhere, int iCompId, params object[] arrValues)
        {
            string y = FConvert.GetSuffix(iCompId);
            return Table(DatabaseWrapper.GetDatabase(iCompId), null, "select L.iTransactionId, L.iRefId, abs(L.fValue) fValue, L.bClosed, H.iDate, H.sVoucherNo, H.bSuspended from tCore_Links" + y + " L join tCore_Data" + y + " D on D.iTransactionId = L.iTransactionId" +
                " join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId" + strWhere + " and H.bCancelled = 0 order by H.iDate, H.sVoucherNo", arrValues)
                .Rows.Cast<DataRow>().Select(dr => new Links
                {
                    TransactionId = Convert.ToInt64(dr["iTransactionId"]),
                    RefId = Convert.ToInt64(dr["iRefId"]),
                    TransactionDate = ToInt(dr["iDate"]),
                    YearId = FConvert.GetYearId(iCompId),
                    VoucherType = Convert.ToString(dr["sVoucherNo"]),
                    Value = Convert.ToBoolean(dr["bSuspended"]) ? 0 : ToDec(dr["fValue"]),
                    Suspended = Convert.ToBoolean(dr["bSuspended"]) ? ToDec(dr["fValue"]) : 0,
                    IsClosed = Convert.ToBoolean(dr["bClosed"])
                }).ToArray();
        }

        /// <summary>
        /// Closes or opens the links of the given base rows as each one's IsClosed says (see
        /// OpenCloseLink); empty on success, else the error.
        /// </summary>
        public string UpdatePendingLinkStatus(Links[] arrLinks, int iLoginId, int iDate, int iTime, int iCompId)
        {
            foreach (IGrouping<bool, Links> grpLinks in (arrLinks ?? new Links[0]).GroupBy(l => l.IsClosed))
            {
                IdNamePair objResult = OpenCloseLink(grpLinks.Select(l => l.RefId != 0 ? l.RefId : l.TransactionId).ToArray(), grpLinks.Key, iDate, iTime, iCompId, iLoginId, 0);
                if (objResult.ID < 0)
                    return objResult.Name;
            }
            return "";
        }

        /// <summary>
        /// The batches numbered sBatchNo of the product with stock in the warehouse (and bins, when
        /// given) on the date (with bins, only while the product has stock in them: tCore_BinStock holds no batch): per batch { id, number, date made, expiry, quantity left }; the
        /// voucher sVoucherNo of iVoucherType is left out, so an edited voucher sees its batches as
        /// before it.
        /// </summary>
        public List<object[]> GetBatchDetails(int iProductId, int iInvTagId, int iVoucherDate, string sBatchNo, int[] arrBins, int iCompId, int iVoucherType = 0, string sVoucherNo = "")
        {
            string y = FConvert.GetSuffix(iCompId);
            List<object> lstValues = new List<object> { iProductId, iInvTagId, iVoucherDate, sBatchNo ?? "", iVoucherType, sVoucherNo ?? "" };
            string strBins = arrBins == null || arrBins.Length == 0 ? "" : " and exists (select 1 from tCore_BinStock S where S.iProductId = I.iProduct and S.iDate <= @p2 and S.iBinId in (" + InList(arrBins.Cast<object>(), lstValues) + ") group by S.iProductId having sum(S.fQuantity) > 0)";
            return Table(DatabaseWrapper.GetDatabase(iCompId), null, "select B.iBatchId, B.sBatchNo, B.iMfDate, B.iExpiryDate, sum(I.fQuantityInBase) fBalance from tCore_Batch" + y + " B join tCore_Indta" + y + " I on I.iBatchId = B.iBatchId" +
                " join tCore_Data" + y + " D on D.iBodyId = I.iBodyId join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId where B.iBodyId = (select min(B2.iBodyId) from tCore_Batch" + y + " B2 where B2.iBatchId = B.iBatchId)" +
                " and I.iProduct = @p0 and (@p1 = 0 or D.iInvTag = @p1) and H.iDate <= @p2 and B.sBatchNo = @p3 and H.bCancelled = 0 and not (H.iVoucherType = @p4 and H.sVoucherNo = @p5)" + strBins +
                " group by B.iBatchId, B.sBatchNo, B.iMfDate, B.iExpiryDate having sum(I.fQuantityInBase) > 0", lstValues.ToArray())
                .Rows.Cast<DataRow>().Select(dr => dr.ItemArray).ToList();
        }

        /// <summary>
        /// A row may take dBatchQuantity of the batch (by id, else by number) in the warehouse on
        /// the date: what is left of it, the row itself left out, covers the quantity.
        /// </summary>
        public bool CheckForValidBatch(int iBodyId, int iProductId, int iInvTagId, int iVoucherDate, long iBatchId, decimal dBatchQuantity, string sBatchNo, int iCompId)
        {
            string y = FConvert.GetSuffix(iCompId);
            decimal dLeft = ToDec(Scalar(DatabaseWrapper.GetDatabase(iCompId), null, "select isnull(sum(I.fQuantityInBase), 0) from tCore_Indta" + y + " I join tCore_Data" + y + " D on D.iBodyId = I.iBodyId join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId" +
                " where I.iProduct = @p0 and (@p1 = 0 or D.iInvTag = @p1) and H.iDate <= @p2 and D.iBodyId <> @p3 and H.bCancelled = 0" +
                " and I.iBatchId in (select B.iBatchId from tCore_Batch" + y + " B where (@p4 > 0 and B.iBatchId = @p4) or (@p4 <= 0 and B.sBatchNo = @p5))", iProductId, iInvTagId, iVoucherDate, iBodyId, iBatchId, sBatchNo ?? ""));
            return dLeft >= Math.Abs(dBatchQuantity);
        }
    }
}
