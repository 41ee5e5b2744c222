namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The e-way bill portal's answer to a cancellation or update (the answer's data). Its members come with the callers that read them.
    /// </summary>
    public class EwaybillResponse
    {
        // the e-way bill's number, date and validity; on cancellation the cancel date; a
        // consolidated bill's (trip sheet's) number and date; the vehicle update's date; on
        // rejection the reject date
        public string ewayBillNo { get; set; }
        public string ewayBillDate { get; set; }
        public string validUpto { get; set; }
        public string cancelDate { get; set; }
        public string cEwbNo { get; set; }
        public string cEwbDate { get; set; }
        public string tripSheetNo { get; set; }
        public string vehUpdDate { get; set; }
        public string ewbRejectedDate { get; set; }
    }
}
