using System;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// The day's bill range, invoice count, quantity sold and discount, with the footer and line totals.
    /// </summary>
    [Serializable]
    public class OtherEODDetails
    {
        public string StartBillNo { get; set; }
        public string EndBillNo { get; set; }
        public int TotalNoOfInvoice { get; set; }
        public decimal TotalSalesQty { get; set; }
        public decimal TotalDiscount { get; set; }
        public EODFooterDetails[] EODFooterDetails { get; set; }
        public EODFooterDetails[] EODLinwwiseDetails { get; set; }
    }
}
