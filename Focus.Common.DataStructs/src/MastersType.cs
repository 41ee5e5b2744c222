namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The two master types whose tables the authorization reads without a lock hint: the chart
    /// of accounts (1) and the product (2), as MasterType numbers them.
    /// </summary>
    public enum MastersType
    {
        ChartofAccounts = 1,
        Product = 2
    }
}
