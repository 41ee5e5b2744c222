namespace DradeVel.UI
{
    /// <summary>
    /// An e-way bill's export type (the voucher's ex_tp: 4 DE, as 013's preferences list it).
    /// </summary>
    public enum EWBExportType
    {
        DeemedExport = 4
    }
}
