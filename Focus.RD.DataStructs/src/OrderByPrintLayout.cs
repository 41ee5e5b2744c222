namespace Focus.RD.DataStructs
{
    /// <summary>
    /// How a layout's body rows are arranged before printing, as the voucher print sets its
    /// grouping type: not at all (-1), ordered, grouped (with headings and subtotals) or clubbed
    /// (equal rows as one).
    /// </summary>
    public enum OrderByPrintLayout
    {
        NoGrouping = -1,
        OrderBy = 0,
        GroupBy = 1,
        ClubBy = 2
    }
}
