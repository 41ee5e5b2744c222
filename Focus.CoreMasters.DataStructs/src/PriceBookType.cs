namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// Buyer is 0 and is the default value.
    /// </summary>
    public enum PriceBookType
    {
        Buyer,
        Seller,
        // The price book code's other names for the two books: buying is the buyer's book, selling the seller's.
        Buying = Buyer,
        BUYING = Buyer,
        BUYERPRICEBOOK = Buyer,
        Selling = Seller,
    }
}
