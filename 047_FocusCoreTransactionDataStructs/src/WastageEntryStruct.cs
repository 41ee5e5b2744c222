using System;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A product's wastage at day-end: the quantity counted and the quantity wasted, in its unit.
    /// </summary>
    [Serializable]
    public class WastageEntryStruct
    {
        public int ProductId { get; set; }
        public int UnitId { get; set; }
        public decimal Quantity { get; set; }
        public decimal WQuantity { get; set; }
    }
}
