namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// GSTR-9 annual return as saved: the taxpayer's GSTIN, the return period (fp, "03" and the
    /// year's end year, the financial year's last month) and its tables 4 to 18.
    /// </summary>
    public class Save_GSTR9
    {
        public string gstin { get; set; }
        public string fp { get; set; }
        public Table4 table4 { get; set; }
        public Table5 table5 { get; set; }
        public Table6 table6 { get; set; }
        public Table7 table7 { get; set; }
        public Table8 table8 { get; set; }
        public Table9 table9 { get; set; }
        public Table10 table10 { get; set; }
        public Table14 table14 { get; set; }
        public Table15 table15 { get; set; }
        public Table16 table16 { get; set; }
        public Table17 table17 { get; set; }
        public Table18 table18 { get; set; }
    }
}
