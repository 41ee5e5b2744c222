namespace DradeVel.UI
{
    /// <summary>
    /// An export invoice's type as the voucher's header field ex_tp stores it (0 WPAY, 1 WOPAY, 2 SEWP, 3 SEWOP, 4 DE, as 013's preferences list it): WPAYOLD the first, WPAY the one without payment (its check names WOPAY), LUTBOND/LUTBONDNOPAY the SEZ supplies, DBK the deemed export.
    /// </summary>
    public enum Export_Type
    {
        WPAYOLD = 0,
        WPAY = 1,
        LUTBOND = 2,
        LUTBONDNOPAY = 3,
        DBK = 4
    }
}
