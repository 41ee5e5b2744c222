namespace DradeVel.DataStructs
{
    /// <summary>
    /// The product fields the GSTR-1 screen takes from a small-consumer row into its product checks.
    /// </summary>
    public partial class GridB2CSInvoices
    {
        public string ItemName { get; set; }
        public string HSN { get; set; }
        public string ProductCode { get; set; }
        public string Units { get; set; }
        public string FUnits { get; set; }
        public string ProdCategory { get; set; }
        public string IsServc { get; set; }
        public int CNDNUnit { get; set; }
    }
}
