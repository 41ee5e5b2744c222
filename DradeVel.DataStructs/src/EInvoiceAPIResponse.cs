namespace DradeVel.DataStructs
{
    /// <summary>
    /// Answer of the e-invoice API. Its members come with the callers that read them.
    /// </summary>
    public class EInvoiceAPIResponse
    {
        // the portal's remarks (APIResponse.InfoDtls as text) and the days left on the
        // subscription (the access token's dRemainingDays)
        public string InfoDtl { get; set; }
        public double dRemainingDays { get; set; }

        // the e-invoice's IRN, its acknowledgement, the signed invoice and QR code, its status
        // ("ACT" active), the e-way bill made with it (number, date, valid till), the portal's
        // remarks, and on cancellation the cancel date and the e-way bill number cancelled
        public string Irn { get; set; }
        public string AckNo { get; set; }
        public string AckDt { get; set; }
        public string SignedInvoice { get; set; }
        public string SignedQRCode { get; set; }
        public string Status { get; set; }
        public string EwbNo { get; set; }
        public string EwbDt { get; set; }
        public string EwbValidTill { get; set; }
        public string Remarks { get; set; }
        public string CancelDate { get; set; }
        public string ewayBillNo { get; set; }
    }
}
