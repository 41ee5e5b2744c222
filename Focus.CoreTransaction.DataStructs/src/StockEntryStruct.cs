using System;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A product's stock counted at day-end (its unit and quantity).
    /// </summary>
    [Serializable]
    public class StockEntryStruct
    {
        public int ProductId { get; set; }
        public int UnitId { get; set; }
        public decimal Quntity { get; set; }
    }
}
