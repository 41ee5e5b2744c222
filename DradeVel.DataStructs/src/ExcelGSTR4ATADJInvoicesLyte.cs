namespace DradeVel.DataStructs
{
    /// <summary>
    /// One advance or advance-adjustment row of the GSTR-4 report, in the short layout.
    /// </summary>
    public class ExcelGSTR4ATADJInvoicesLyte
    {
        public string PlaceofSupply { get; set; }
        public string SupplyType { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }
    }
}
