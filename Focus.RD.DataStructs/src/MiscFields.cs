namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The flags of a layout column's Miscelleneous value, by bit position (read with
    /// GetMiscValue). The column settings panel (003's grdCustomize) sets bit 1 for a hidden
    /// column; no source gives the other bits these take: the free bits above 11.
    /// </summary>
    public enum MiscFields
    {
        IsHidden = 1,
        DoNotPrintColumn = 12,
        IsBaseCurrency = 13,
        IsExchange = 14,
    }
}
