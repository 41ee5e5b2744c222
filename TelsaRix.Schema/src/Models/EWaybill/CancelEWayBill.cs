namespace TelsaRix.Schema.Models.EWaybill
{
    /// <summary>
    /// Request to cancel an e-way bill: its number, the reason's code (1 duplicate … 4 others) and
    /// the reason's text as the remark.
    /// </summary>
    public class CancelEWayBill
    {
        public long ewbNo { get; set; }
        public int cancelRsnCode { get; set; }
        public string cancelRmrk { get; set; }
    }
}
