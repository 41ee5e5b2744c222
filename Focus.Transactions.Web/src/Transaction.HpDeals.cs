using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.Web
{
    /// <summary>
    /// 028's hire-purchase window loads the deal saved for its voucher by the voucher's header id
    /// (GetHpDealsDetailsList), in GetHirePurchaseSale's answer.
    /// </summary>
    public partial class Transaction
    {
        private HPData GetHpDealsDetailsList(int iHeaderId, string strSessionId, ref int iErrorNo, ref string strErrorMsg)
        {
            int iCompanyId = GetCompanyId(strSessionId);
            VoucherPopups objPopups = ClassFactory.Instance.CreateVoucherPopupsObject();
            objPopups.m_objCalType = GetCalType(strSessionId);
            return objPopups.GetHpDealsDetailsList(iHeaderId, iCompanyId, ref iErrorNo, ref strErrorMsg);
        }
    }
}
