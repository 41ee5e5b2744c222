namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The tag preferences (category 0) naming the master type of a price book line's party: 5
    /// the vendor tag of buying books, 4 the customer tag of selling books, as PriceBook's
    /// export reads them.
    /// </summary>
    public enum TagConstants
    {
        Customer = 4,
        Vendor = 5
    }
}
