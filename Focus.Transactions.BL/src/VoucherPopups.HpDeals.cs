using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// The hire-purchase sale of a voucher: 028's hire-purchase window saves its deal with the
    /// voucher's header id (HPData.HeaderId) and loads it back by that id.
    /// </summary>
    public partial class VoucherPopups
    {
        /// <summary>The hire-purchase sale saved for the voucher (GetHirePurchaseSale's answer); null when there is none.</summary>
        public HPData GetHpDealsDetailsList(int iHeaderId, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            try
            {
                int iHirePurchaseId = ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select isnull(max(HirePurchaseId), 0) from tCore_HirePurchase where HeaderId = @p0", iHeaderId));
                return GetHirePurchaseSale(iHirePurchaseId, iCompanyId, ref iErrorNo, ref strErrorMsg);
            }
            catch (System.Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return null;
            }
        }
    }
}
