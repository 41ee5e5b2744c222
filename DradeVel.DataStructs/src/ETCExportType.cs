namespace DradeVel.DataStructs
{
    /// <summary>
    /// An export invoice's type as the voucher's header field ex_tp stores it (the e-invoice
    /// queries read 0 as EXPWP, 1 as EXPWOP, 2 SEZWP, 3 SEZWOP, 4 DEXP).
    /// </summary>
    public enum ETCExportType
    {
        WithIGSTPayment = 0,
        LUTWithOutIGSTPayment = 1
    }
}
