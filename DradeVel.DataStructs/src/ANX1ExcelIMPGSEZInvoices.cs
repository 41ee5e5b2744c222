namespace DradeVel.DataStructs
{
    /// <summary>
    /// An ANX-1 import-of-goods-from-SEZ row: a bill of entry's line per HSN and rate with the supplier.
    /// </summary>
    public class ANX1ExcelIMPGSEZInvoices
    {
        public string GSTIN { get; set; }
        public string LegalName { get; set; }
        public string DocType { get; set; }
        public string PortCode { get; set; }
        public string BillofEntryNumber { get; set; }
        public string BillofEntryDate { get; set; }
        public string BillofEntryValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string HSNCode { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGSTPaid { get; set; }
        public double CessPaid { get; set; }
    }
}
