namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// The filters 010's stock allocation of inwards sends with its search (each as an id with its
    /// value): the product, voucher type, voucher number and batch. No source gives the numbers:
    /// numbered from 1.
    /// </summary>
    public enum WhereClause
    {
        ProductId = 1,
        VoucherType,
        VoucherNo,
        BatchNo
    }
}
