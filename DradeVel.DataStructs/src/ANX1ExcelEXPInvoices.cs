namespace DradeVel.DataStructs
{
    /// <summary>
    /// An ANX-1 export row: a document's line per HSN and rate with its shipping bill.
    /// </summary>
    public class ANX1ExcelEXPInvoices
    {
        public string DocType { get; set; }
        public string DocNo { get; set; }
        public string DocDate { get; set; }
        public double DocValue { get; set; }
        public string ExportType { get; set; }
        public string PortCode { get; set; }
        public string ShippingBillNo { get; set; }
        public string ShippingBillDate { get; set; }
        public string HSNCode { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }
    }
}
