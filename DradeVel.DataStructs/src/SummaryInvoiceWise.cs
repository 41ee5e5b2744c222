namespace DradeVel.DataStructs
{
    /// <summary>
    /// A row of the new GST return's invoice-wise summary: a document of a supplier or recipient
    /// (one line per HSN, taken from the annexure's table summary) with its amounts as text, as
    /// the annexure rows hold them; the window groups the lines per document.
    /// </summary>
    public partial class SummaryInvoiceWise
    {
        public string GSTIN { get; set; }
        public int VoucherType { get; set; }
        public string DocumentNumber { get; set; }
        public string Documentdate { get; set; }
        public string DocumentType { get; set; }
        public string HSN { get; set; }
        public string PlaceofSupply { get; set; }
        public string InvoiceValue { get; set; }
        public string TaxableValue { get; set; }
        public string Integratedtax { get; set; }
        public string Centraltax { get; set; }
        public string StateUTtax { get; set; }
        public string Cess { get; set; }
        public string ExportType { get; set; }
        public string PortCode { get; set; }
        public string ShippingBillNumber { get; set; }
        public string ShippingBilldate { get; set; }
        public string Billofentrynumber { get; set; }
        public string Billofentrydate { get; set; }
        public string Billofentryvalue { get; set; }
        public string BillNumber { get; set; }
        public string Billdate { get; set; }
        public string OriginalDocumentNumber { get; set; }
        public string OriginalDocumentdate { get; set; }
        public string OriginalDocumenttype { get; set; }
        public string OriginalInvoicevalue { get; set; }
        public string RevisedDocumentNumber { get; set; }
        public string RevisedDocumentdate { get; set; }
        public string RevisedDocumenttype { get; set; }
        public string RevisedInvoicevalue { get; set; }
    }
}
