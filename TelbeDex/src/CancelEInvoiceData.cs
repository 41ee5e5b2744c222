/*
 * Carries three string values for a cancel request; each stays null until set.
 */
namespace TelbeDex
{
    public class CancelEInvoiceData
    {
        public string Irn { get; set; }
        public string CnlRsn { get; set; }
        public string CnlRem { get; set; }
    }
}
