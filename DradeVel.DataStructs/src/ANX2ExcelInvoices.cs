namespace DradeVel.DataStructs
{
    /// <summary>
    /// A line of the ANX-2 purchase register template (016's NewGSTReturnsBLW and 015's new GST return
    /// screen fill it, one line per supplier and document; its columns in this order).
    /// </summary>
    public class ANX2ExcelInvoices
    {
        public string GSTIN { get; set; }
        public string LegalName { get; set; }
        public string TypeofSupply { get; set; }
        public string DocumentType { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentDate { get; set; }
        public double TaxableValue { get; set; }
        public double TotalTax { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
    }
}
