namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// Stock reservation service; StockReservation implements it and declares no members.
    /// </summary>
    public interface IStockReservation
    {
    }
}
