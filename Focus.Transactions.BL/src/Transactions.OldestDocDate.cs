using Focus.DatabaseFactory;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// The date of the year's oldest voucher: 028's COGS repost window starts its period there.
    /// </summary>
    public partial class Transactions
    {
        /// <summary>The date of the oldest voucher not cancelled (0 none).</summary>
        public int GetOldestDocDate(int iCompanyId)
        {
            return ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select isnull(min(iDate), 0) from tCore_Header_" + Year(iCompanyId) + " where bCancelled = 0"));
        }
    }
}
