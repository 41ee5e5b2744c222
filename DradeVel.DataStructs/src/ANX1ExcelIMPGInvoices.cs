namespace DradeVel.DataStructs
{
    /// <summary>
    /// An ANX-1 import-of-goods row: a bill of entry's line per HSN and rate.
    /// </summary>
    public class ANX1ExcelIMPGInvoices
    {
        public string DocumentType { get; set; }
        public string PortCode { get; set; }
        public string BillofEntryNumber { get; set; }
        public string BillofEntryDate { get; set; }
        public string BillofEntryValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string HSNCode { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }
    }
}
