namespace DradeVel.DataStructs
{
    /// <summary>
    /// An ANX-1 B2C row (BLNewGSTReturn.GenerateJsonForAnx1): totals per place of supply and rate.
    /// </summary>
    public class ANX1ExcelB2CInvoices
    {
        public string PlaceofSupply { get; set; }
        public string DiffTaxRate { get; set; }
        public string IsIGST { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
    }
}
