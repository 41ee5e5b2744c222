namespace Focus.Common.DataStructs
{
    /// <summary>
    /// One date's stock movement of a product as FIFO/LIFO costing walks it: quantity issued,
    /// quantity received, the rate of the receipt and the alternate quantity.
    /// </summary>
    public class InvBalances
    {
        public int iDate;
        public decimal dQiss;
        public decimal dQrec;
        public decimal dRate;
        public decimal dAltQty;
    }
}
