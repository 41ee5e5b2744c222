namespace DradeVel.DataStructs
{
    /// <summary>
    /// An ANX-1 reverse-charge row: totals per supplier, place of supply, HSN and rate.
    /// </summary>
    public class ANX1ExcelREVInvoices
    {
        public string GSTIN { get; set; }
        public string LegalName { get; set; }
        public string PlaceofSupply { get; set; }
        public string DiffTaxRate { get; set; }
        public string IsIGST { get; set; }
        public string SupplyType { get; set; }
        public string HSNCode { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
    }
}
