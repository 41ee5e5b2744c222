namespace TelsaRix.Schema.Models.EWaybill
{
    /// <summary>
    /// Request to hand an e-way bill to another transporter: its number and the transporter's id.
    /// </summary>
    public class UpdateTransporter
    {
        public long ewbNo { get; set; }
        public string transporterId { get; set; }
    }
}
