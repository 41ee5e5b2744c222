namespace Focus.Transactions.Web
{
    /// <summary>
    /// 028's COGS repost window starts its period at the date of the oldest voucher (OldestDocDate).
    /// </summary>
    public partial class Transaction
    {
        private int GetOldestDocDate(string strSessionId)
        {
            return ClassFactory.Instance.CreateTransactionObject().GetOldestDocDate(GetCompanyId(strSessionId));
        }
    }
}
