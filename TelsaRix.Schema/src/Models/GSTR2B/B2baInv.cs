namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// An amended B2B invoice: the invoice with the original's number and date.
    /// </summary>
    public class B2baInv : B2bInv
    {
        public string oinum { get; set; }
        public string oidt { get; set; }
    }
}
