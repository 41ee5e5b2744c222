namespace Focus.Transactions.UI
{
    /// <summary>
    /// Column: the mandatory columns (extra values of a look-up's rows) the voucher entry screen reads
    /// by name; no source gives the names: the products' flag as the others are named.
    /// </summary>
    public static class Column
    {
        public const string DontMaintainBin = "bDontMaintainBin";
    }
}
