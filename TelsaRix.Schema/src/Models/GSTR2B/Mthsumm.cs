namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// The GSTR-2B summary of one month of a quarter.
    /// </summary>
    public class Mthsumm
    {
        public Itcsumm itcsumm { get; set; }
    }
}
