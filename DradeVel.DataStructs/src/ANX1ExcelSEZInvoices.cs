namespace DradeVel.DataStructs
{
    /// <summary>
    /// An ANX-1 supply-to-SEZ row: a document's line per HSN and rate with the recipient and payment type.
    /// </summary>
    public class ANX1ExcelSEZInvoices
    {
        public string GSTIN { get; set; }
        public string LegalName { get; set; }
        public string DocType { get; set; }
        public string DocNo { get; set; }
        public string DocDate { get; set; }
        public double DocValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string PaymentType { get; set; }
        public string DiffTaxRate { get; set; }
        public string ClaimRefund { get; set; }
        public string HSNCode { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }
    }
}
