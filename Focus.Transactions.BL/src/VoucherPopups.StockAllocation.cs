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
    /// Stock allocated to tags (tCore_StockAllocation_{year}: an inward row's quantity allocated to a
    /// tag, positive, and what outward rows released of it, negative with their row) that the
    /// service (029) asks for outside IVoucherPopups.
    /// </summary>
    public partial class VoucherPopups
    {
        /// <summary>
        /// The inward rows of the requested product allocated to the requested tag, each with what was
        /// allocated, what other outward rows released (the row iReleaseTransId names left out, so
        /// that an edited row sees its own release as free) and what is still available; rows with
        /// nothing available left out. Without a request, the releases the voucher iHeaderId made,
        /// one allocation per outward row. Null with the error on a failure.
        /// </summary>
        public StockAllocation[] GetStockAllocation(StockAllocation objStockAllocation, int iCompanyId, int iHeaderId, ref int iErrorNo, ref string strErrorMsg)
        {
            string y = FConvert.GetSuffix(iCompanyId);
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                string strSelect = "select S.iInTransId, S.iTagId, I.iProduct, H.sVoucherNo, convert(varchar(10), H.iVoucherType) sVoucherType," +
                    " sum(case when S.dQuantity > 0 then S.dQuantity else 0 end) fAllocated, sum(case when S.dQuantity < 0 then -S.dQuantity else 0 end) fReleased" +
                    " from tCore_StockAllocation" + y + " S join tCore_Data" + y + " D on D.iTransactionId = S.iInTransId join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId" +
                    " join tCore_Indta" + y + " I on I.iBodyId = D.iBodyId";
                if (objStockAllocation != null)
                {
                    DataTable dt = Table(objDb, null, strSelect + " where I.iProduct = @p0 and S.iTagId = @p1 and (S.dQuantity > 0 or (S.iOutTransId <> @p2 and S.iOutTransId in" +
                        " (select D2.iTransactionId from tCore_Data" + y + " D2 join tCore_Header" + y + " H2 on H2.iHeaderId = D2.iHeaderId where H2.bCancelled = 0 and H2.bSuspended = 0)))" +
                        " group by S.iInTransId, S.iTagId, I.iProduct, H.sVoucherNo, H.iVoucherType order by S.iInTransId", objStockAllocation.iProductId, objStockAllocation.iTagId, objStockAllocation.iReleaseTransId);
                    StockAllocation objResult = new StockAllocation(objStockAllocation);
                    objResult.objAllocationDetails = dt.Rows.Cast<DataRow>().Select(dr => Detail(dr)).Where(d => d.AvailableQuantity > 0).ToArray();
                    return new[] { objResult };
                }
                DataTable dtOut = Table(objDb, null, "select S.iOutTransId, S.iInTransId, S.iTagId, I.iProduct, H.sVoucherNo, convert(varchar(10), H.iVoucherType) sVoucherType, -sum(S.dQuantity) fReleased" +
                    " from tCore_StockAllocation" + y + " S join tCore_Data" + y + " D on D.iTransactionId = S.iInTransId join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId" +
                    " join tCore_Indta" + y + " I on I.iBodyId = D.iBodyId join tCore_Data" + y + " O on O.iTransactionId = S.iOutTransId" +
                    " where O.iHeaderId = @p0 and S.dQuantity < 0 group by S.iOutTransId, S.iInTransId, S.iTagId, I.iProduct, H.sVoucherNo, H.iVoucherType order by S.iOutTransId", iHeaderId);
                return dtOut.Rows.Cast<DataRow>().GroupBy(dr => Convert.ToInt64(dr["iOutTransId"])).Select(g => new StockAllocation
                {
                    iReleaseTransId = g.Key,
                    iProductId = ToInt(g.First()["iProduct"]),
                    iTagId = ToInt(g.First()["iTagId"]),
                    Qty = g.Sum(dr => ToDec(dr["fReleased"])),
                    objAllocationDetails = g.Select(dr => new AllocationDetails
                    {
                        TransactionId = Convert.ToInt64(dr["iInTransId"]),
                        OutTransId = g.Key,
                        TagId = ToInt(dr["iTagId"]),
                        ProductId = ToInt(dr["iProduct"]),
                        VoucherNo = Convert.ToString(dr["sVoucherNo"]),
                        VoucherType = Convert.ToString(dr["sVoucherType"]),
                        ReleaseQuantity = ToDec(dr["fReleased"])
                    }).ToArray()
                }).ToArray();
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return null;
            }
        }

        private static AllocationDetails Detail(DataRow dr)
        {
            decimal dAllocated = ToDec(dr["fAllocated"]);
            decimal dReleased = ToDec(dr["fReleased"]);
            return new AllocationDetails
            {
                TransactionId = Convert.ToInt64(dr["iInTransId"]),
                TagId = ToInt(dr["iTagId"]),
                ProductId = ToInt(dr["iProduct"]),
                VoucherNo = Convert.ToString(dr["sVoucherNo"]),
                VoucherType = Convert.ToString(dr["sVoucherType"]),
                AllocatedQuantity = dAllocated,
                ReleaseQuantity = dReleased,
                AvailableQuantity = dAllocated - dReleased
            };
        }
    }
}
