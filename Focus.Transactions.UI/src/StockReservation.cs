using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The reserve type of a batch, bin or RMA reservation as the stock reservation popup
    /// compares Reservations.ReserveType with it (an int).
    /// </summary>
    public static class StockReservation
    {
        public const int Reserve = (int)ReserveType.Batch;
    }
}
