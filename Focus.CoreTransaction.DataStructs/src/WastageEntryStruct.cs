using System;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A product's wastage at day-end: the quantity counted and the quantity wasted, in its unit, at its rate.
    /// </summary>
    [Serializable]
    public class WastageEntryStruct
    {
        public int ProductId { get; set; }
        public int UnitId { get; set; }
        public decimal Quantity { get; set; }
        public decimal WQuantity { get; set; }
        // the product's code, printed on the day-end summary, and the rate the wastage posts at
        public string ProductCode { get; set; }
        public decimal Rate { get; set; }
    }
}
