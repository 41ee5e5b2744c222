/*
 * Pairs a code string with a description string; both start null.
 */
namespace TelbeDex
{
    public class EInvoiceInfoDtl
    {
        public string InfCd { get; set; }
        public string Desc { get; set; }
    }
}
