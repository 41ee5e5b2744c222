namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Which account (or number) of a product's master GetProductAccount reads. The stock account
    /// is named in two spellings.
    /// </summary>
    public enum ProdAccountTypes
    {
        StocksAccount = 0,
        StockAccount = StocksAccount,
        SalesAccount = 1,
        ProductAccount = 2,
        BatchValidityDays = 3
    }
}
