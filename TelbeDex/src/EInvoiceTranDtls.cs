/*
 * Holds transaction values as strings plus one int, iTyp, which reads 0 when unset.
 */
namespace TelbeDex
{
    public class EInvoiceTranDtls
    {
        public string SupTyp { get; set; }
        public string RegRev { get; set; }
        public string EcmGstin { get; set; }
        public int iTyp { get; set; }
        public string DocTyp { get; set; }
    }
}
