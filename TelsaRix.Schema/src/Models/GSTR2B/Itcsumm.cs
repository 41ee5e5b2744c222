namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// The GSTR-2B ITC summary: ITC available and ITC not available.
    /// </summary>
    public class Itcsumm
    {
        public Itcavl itcavl { get; set; }
        public Itcunavl itcunavl { get; set; }
    }
}
