namespace NorvaRa.Controllers
{
    /// <summary>
    /// An export invoice's type as the voucher's header field ex_tp stores it: 0 EXPWP, 1 EXPWOP, 2
    /// SEZWP, 3 SEZWOP, 4 DEXP, as the e-invoice queries and 015's bulk e-invoice read it (081's
    /// ETCExportType).
    /// </summary>
    public enum ExportType
    {
        DIRECTWPAYMENT = 0,
        DIRECTWOPAYMENT = 1,
        SEZWITHPAYMENT = 2,
        SEZWITHOUTPAYMENT = 3,
        DEEMED = 4
    }
}
