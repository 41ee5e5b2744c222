namespace DradeVel.UI
{
    /// <summary>
    /// An e-invoice's export type (the voucher's ex_tp as the e-invoice queries read it: 0 EXPWP, 1 EXPWOP, 2 SEZWP, 3 SEZWOP, 4 DEXP).
    /// </summary>
    public enum ExportType
    {
        WithTax = 0,
        WithoutTax = 1,
        SEZWithTax = 2,
        SEZWithoutTax = 3,
        DEXP = 4
    }
}
