namespace NorvaRa.Controllers
{
    /// <summary>
    /// An export invoice's type (ex_tp) as the e-way bill by IRN reads it: the same values as
    /// ExportType (0 EXPWP, 1 EXPWOP, 2 SEZWP, 3 SEZWOP, 4 DEXP).
    /// </summary>
    public enum Export
    {
        WPAY = 0,
        WOPAY = 1,
        SEWP = 2,
        SEWOP = 3,
        DEEMEDEXP = 4
    }
}
