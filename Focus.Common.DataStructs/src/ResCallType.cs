namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Who asks the transaction service for a line's reservations: the stock reservation popup
    /// showing them (Display) or the voucher entry reserving without a popup after an
    /// authorization difference (AfterAuth). No source gives the numbers: numbered in order.
    /// </summary>
    public enum ResCallType
    {
        Display,
        AfterAuth
    }
}
