namespace Focus.Common.DataStructs
{
    public enum Module
    {
        BankFeedImports,
        Voucher,
        Transactions
    }
}
