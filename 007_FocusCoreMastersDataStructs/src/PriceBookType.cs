namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// Buyer is 0 and is the default value.
    /// </summary>
    public enum PriceBookType
    {
        Buyer,
        Seller
    }
}
