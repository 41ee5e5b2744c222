namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Record kinds of a voucher grid; numbered in order.
    /// </summary>
    public enum GridRecType
    {
        Body,
        Header,
        VoucherDate,
        Footer,
        SysFooter
    }
}
