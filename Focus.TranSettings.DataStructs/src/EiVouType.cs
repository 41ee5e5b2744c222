namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Voucher kinds of the external import; numbered in order.
    /// </summary>
    public enum EiVouType
    {
        Sales,
        SalesOrder,
        Indent,
        SalesReturn,
        Purchase,
        Production,
        MaterialIn,
        MaterialOut
    }
}
