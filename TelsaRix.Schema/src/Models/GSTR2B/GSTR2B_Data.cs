namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// The GSTR-2B statement as the GST network sends it (JSON): its data.
    /// </summary>
    public class GSTR2B_Data
    {
        public G2BData data { get; set; }
    }
}
