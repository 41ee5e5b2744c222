namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// A line of a MainPurchaseData document (GenerateExportJSON fills it, SetPurDate posts it).
    /// </summary>
    public class PurItems
    {
        public string HSN { get; set; }
        public string ItemDescription { get; set; }
        public decimal Quantity { get; set; }
        public string UnitQuantityCode { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal Rate { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
    }
}
