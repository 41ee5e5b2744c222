using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The reserve types the stock reservation popup groups a product's lines by, compared with
    /// Reservations.ReserveType as ints: a stock list (Bins, as the popup names it) and a batch,
    /// bin or RMA list.
    /// </summary>
    public static class Productreserve
    {
        public const int Bins = (int)ReserveType.Stock;
        public const int Batch = (int)ReserveType.Batch;
    }
}
