namespace DradeVel.DataStructs
{
    /// <summary>
    /// A purchase invoice line of the web data export: DataImportExportW.GetSalesPurchaseData reads
    /// the purchase query's columns into it by name, GenerateExportJSON groups the lines by PurchaseID.
    /// </summary>
    public class PurchaseData
    {
        public string PurchaseID { get; set; }
        public string InvDate { get; set; }
        public string PONo { get; set; }
        public string PODate { get; set; }
        public string BillNo { get; set; }
        public string PlaceofSupply { get; set; }
        public string GSTIN { get; set; }
        public string IsIGST { get; set; }
        public string HSN { get; set; }
        public string ItemDescription { get; set; }
        public decimal Quantity { get; set; }
        public string UnitQuantityCode { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal Rate { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal CessRate { get; set; }
    }
}
