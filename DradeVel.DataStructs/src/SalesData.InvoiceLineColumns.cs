namespace DradeVel.DataStructs
{
    /// <summary>
    /// The columns of a sales invoice line that DataImportExportW.GetSalesPurchaseData reads into a
    /// SalesData by name (ConvertToList) and GenerateExportJSON groups by invoice.
    /// </summary>
    public partial class SalesData
    {
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public decimal InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string GSTIN { get; set; }
        public string IsIGST { get; set; }
        public string HSN { get; set; }
        public string ItemDescription { get; set; }
        public decimal ItemValue { get; set; }
        public decimal Quantity { get; set; }
        public string UnitQuantityCode { get; set; }
        public decimal Rate { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal CessRate { get; set; }
    }
}
