namespace TelsaRix.Schema.Models.EInvoice
{
    /// <summary>
    /// The signed e-invoice as the portal returned it (acknowledgement, IRN, signed invoice and QR
    /// code, status, the e-way bill made with it), kept as the voucher's JSON attachment.
    /// </summary>
    public class VerifySignedInvoice
    {
        public string AckNo { get; set; }
        public string AckDt { get; set; }
        public string Irn { get; set; }
        public string SignedInvoice { get; set; }
        public string SignedQRCode { get; set; }
        public string Status { get; set; }
        public string EwbNo { get; set; }
        public string EwbDt { get; set; }
        public string EwbValidTill { get; set; }
    }
}
