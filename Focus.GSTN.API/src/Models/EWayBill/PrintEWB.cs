namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The printed e-way bill (or Part-A slip): the texts the print layouts of the GST screens and
    /// web controllers show, filled from the portal's answer and the voucher; a blank Mode prints
    /// the Part-A slip.
    /// </summary>
    public class PrintEWB
    {
        public string EWay_Bill_no { get; set; }
        public string EWay_Bill_Date { get; set; }
        public string EWay_Bill_CancelDate { get; set; }
        public string Generated_By { get; set; }
        public string Entered_By { get; set; }
        public string Entered_Date { get; set; }
        public string Valid_From { get; set; }
        public string Valid_To { get; set; }
        public string GSTIN_of_Supplier { get; set; }
        public string GSTIN_of_Recipient { get; set; }
        public string FromPlace { get; set; }
        public string Place_of_Dispatch { get; set; }
        public string Place_of_Delivery { get; set; }
        public string Document_No { get; set; }
        public string Document_Date { get; set; }
        public string Transaction_Type { get; set; }
        public string Value_of_Goods { get; set; }
        public string HSNCode { get; set; }
        public string Reason_for_Transportation { get; set; }
        public string Transporter { get; set; }
        public string Mode { get; set; }
        public string Veh_No_or_Transdoc_No { get; set; }
        public string CEWBNo { get; set; }
        public string MultiVehicleInfo { get; set; }
        public string IRNNumber { get; set; }
        public string AckNo { get; set; }
        public string AckDt { get; set; }
        public string BarCodepath { get; set; }
        public string QRCodepath { get; set; }
    }
}
