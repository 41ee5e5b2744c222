namespace Focus.Transactions.DataStructs
{
    public enum VoucherSource
    {

    }
}
