namespace DradeVel.DataStructs
{
    /// <summary>
    /// A document line of the new GST return's annexure (pGST_NGR_GetANX1Data, read by column name): its
    /// business type (NRBusinessType: B2C, B2B, EXP, SEZ, DE, RCM, IMPS, IMPG, IMPGSEZ, ECOM, …), the document,
    /// the counterparty, place of supply, HSN, rate and amounts as the procedure gives them (text); the voucher type and nature of document
    /// (4 is left out of the purchase lists), the original/revised counterparty of amendments, and the
    /// per-document totals the summary grids of 016's NewGSTReturnsBLW group them into.
    /// </summary>
    public class Annexure1TableSummary
    {
        public string SNO { get; set; }
        public string NRBusinessType { get; set; }
        public string GSTIN { get; set; }
        public string DocumentType { get; set; }
        public string DocumentNumber { get; set; }
        public string Documentdate { get; set; }
        public string InvoiceValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string IGSTAct { get; set; }
        public string HSN { get; set; }
        public string Rate { get; set; }
        public string TaxableValue { get; set; }
        public string Integratedtax { get; set; }
        public string Centraltax { get; set; }
        public string StateUTtax { get; set; }
        public string Cess { get; set; }
        public string ExportType { get; set; }
        public string PortCode { get; set; }
        public string ShippingBillNumber { get; set; }
        public string ShippingBilldate { get; set; }
        public string BillNumber { get; set; }
        public string Billdate { get; set; }
        public string Billofentrynumber { get; set; }
        public string Billofentrydate { get; set; }
        public string Billofentryvalue { get; set; }
        public string EcommerceGSTIN { get; set; }
        public int VoucherType { get; set; }
        public int iNatureOfDocument { get; set; }
        public string CustomerVendorCode { get; set; }
        public string Customervendor { get; set; }
        public string Customervendorname { get; set; }
        public string GSTINPAN { get; set; }
        public string GSTINUIN { get; set; }
        public string RecipientGSTINUIN { get; set; }
        public string RecipientGSTINPAN { get; set; }
        public string OriginalCustomervendor { get; set; }
        public string OriginalCustomervendorname { get; set; }
        public string OriginalGSTIN { get; set; }
        public string OriginalRecipientGSTINUIN { get; set; }
        public string RevisedCustomervendor { get; set; }
        public string RevisedCustomervendorname { get; set; }
        public string RevisedGSTIN { get; set; }
        public string OriginalDocumentNumber { get; set; }
        public string OriginalDocumentdate { get; set; }
        public string OriginalDocumenttype { get; set; }
        public string OriginalInvoicevalue { get; set; }
        public string RevisedDocumentNumber { get; set; }
        public string RevisedDocumentdate { get; set; }
        public string RevisedDocumenttype { get; set; }
        public string RevisedInvoicevalue { get; set; }
        public string NoofInvoices { get; set; }
        public string TotalInvoicevalue { get; set; }
        public string Totaltaxablevalue { get; set; }
        public string TotalIntegratedtax { get; set; }
        public string TotalCentraltax { get; set; }
        public string TotalStateUTtax { get; set; }
        public string TotalCess { get; set; }
    }
}
