using System;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    public partial class VoucherPopups
    {
        /// <summary>
        /// The vouchers that adjusted the new references (tCore_Refrn_, type 0) of a voucher's row
        /// (028's bill adjustment totals them against the row's new reference amount).
        /// </summary>
        public AdjustedVouchers[] GetAdjustedVouchersAgainstReference(int iBodyId, int iCompId)
        {
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompId), null, "select distinct iRef from tCore_Refrn" + FConvert.GetSuffix(iCompId) + " where iBodyId = @p0 and iRefType = 0", iBodyId);
            return GetAdjustedVouchers(dt.Rows.Cast<DataRow>().Select(dr => Convert.ToInt64(dr[0])).ToArray(), iBodyId, iCompId);
        }
    }
}
