namespace DradeVel.DataStructs
{
    /// <summary>
    /// An ANX-1 import-of-services row: totals per place of supply, HSN and rate.
    /// </summary>
    public class ANX1ExcelIMPSInvoices
    {
        public string PlaceofSupply { get; set; }
        public string HSNCode { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }
    }
}
