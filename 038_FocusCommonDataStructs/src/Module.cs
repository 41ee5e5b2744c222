namespace Focus.Common.DataStructs
{
    public enum Module
    {
        BankFeedImports,
        Voucher,
        Transactions,
        // the invoice designer opened for a transaction's labels (028's wndSkidDefinition)
        Transaction
    }
}
