namespace DradeVel.UI
{
    /// <summary>
    /// A sales note's supply type as the voucher's SupplyNoteType field stores it (0 blank, 1 Regular, 2 B2CS, 3 B2CL, 4 EXPWP, 5 EXPWOP, 6 SEWP, 7 SEWOP, as 013's preferences list it), in that order under the names ClsDradeVel's checks give them: Supply the regular note (a valid GSTIN), SWP/SWOP the B2C notes (no GSTIN), ExpForExp/ExpSLI the exports (no GSTIN, a country code), UINHolder/CompForSale the SEZ supplies (an SEZ buyer).
    /// </summary>
    public enum SupplyNoteType
    {
        Supply = 1,
        SWP = 2,
        SWOP = 3,
        ExpForExp = 4,
        ExpSLI = 5,
        UINHolder = 6,
        CompForSale = 7
    }
}
