namespace DradeVel.DataStructs
{
    /// <summary>
    /// An ANX-1 e-commerce row: totals per operator GSTIN, document type and rate.
    /// </summary>
    public class ANX1ExcelEcomInvoices
    {
        public string GSTINeCom { get; set; }
        public string LegalName { get; set; }
        public string ValSuppliesmade { get; set; }
        public string ValSuppliesreturns { get; set; }
        public double NetValofSupplies { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
    }
}
