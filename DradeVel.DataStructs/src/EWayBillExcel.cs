namespace DradeVel.DataStructs
{
    /// <summary>
    /// A line of the bulk e-way bill Excel upload sheet: the document, the sending and receiving
    /// parties (From_/To_: the company for outward supplies sends, for inward ones receives), the
    /// item with its tax rates ("SGST+CGST+IGST+cess") and amounts, and the transport.
    /// </summary>
    public class EWayBillExcel
    {
        public string SupplyType { get; set; }
        public string SubType { get; set; }
        public string DocType { get; set; }
        public string DocNo { get; set; }
        public string DocDate { get; set; }
        public string From_OtherPartyName { get; set; }
        public string From_GSTIN { get; set; }
        public string From_Address1 { get; set; }
        public string From_Address2 { get; set; }
        public string From_Place { get; set; }
        public string From_PinCode { get; set; }
        public string From_State { get; set; }
        public string To_OtherPartyName { get; set; }
        public string To_GSTIN { get; set; }
        public string To_Address1 { get; set; }
        public string To_Address2 { get; set; }
        public string To_Place { get; set; }
        public string To_PinCode { get; set; }
        public string To_State { get; set; }
        public string Product { get; set; }
        public string Description { get; set; }
        public string HSN { get; set; }
        public string Unit { get; set; }
        public decimal Qty { get; set; }
        public decimal AssessbleValue { get; set; }
        public string TaxRate { get; set; }
        public decimal CGSTAmount { get; set; }
        public decimal SGSTAmount { get; set; }
        public decimal IGSTAmount { get; set; }
        public decimal CessAmount { get; set; }
        public string TransMode { get; set; }
        public int DistanceKM { get; set; }
        public string TransName { get; set; }
        public string TransId { get; set; }
        public string TransDocNo { get; set; }
        public string TransDate { get; set; }
        public string VehicleNo { get; set; }
    }
}
