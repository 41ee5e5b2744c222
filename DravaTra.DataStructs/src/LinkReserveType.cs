namespace DravaTra.DataStructs
{
    /// <summary>
    /// Reservation kinds as the reservation rows store them (an int): against a purchase order,
    /// Focus.Common.DataStructs.ReserveType.PurchaseOrder.
    /// </summary>
    public static class LinkReserveType
    {
        public const int PurchaseOrder = (int)Focus.Common.DataStructs.ReserveType.PurchaseOrder;
    }
}
