namespace DradeVel.DataStructs
{
    /// <summary>
    /// A row of the new GST return's HSN-wise summary of one document: its HSN code with the
    /// taxable value and taxes as text, as the annexure rows hold them.
    /// </summary>
    public class SummaryHSNWise
    {
        public string DocNo { get; set; }
        public string DocDate { get; set; }
        public string HSNCode { get; set; }
        public string Totaltaxablevalue { get; set; }
        public string TotalIntegratedtax { get; set; }
        public string TotalCentraltax { get; set; }
        public string TotalStateUTtax { get; set; }
        public string TotalCess { get; set; }
    }
}
