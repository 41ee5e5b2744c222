namespace TelsaRix.Schema.Models.GSTR2
{
    /// <summary>
    /// A GSTR-2 return file downloaded from the portal: the taxpayer's GSTIN and the return
    /// period (fp, "MMYYYY"), which the import checks against the preferences and the chosen month.
    /// </summary>
    public class GSTR2_Total
    {
        public string gstin { get; set; }
        public string fp { get; set; }
    }
}
