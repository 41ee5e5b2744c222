namespace TelsaRix.Schema.Models.EWaybill
{
    /// <summary>
    /// Request to reject an e-way bill another party generated against this GSTIN: its number.
    /// </summary>
    public class RejectEWayBill
    {
        public long ewbNo { get; set; }
    }
}
