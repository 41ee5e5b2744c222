/*
 * Pairs an integer status with a message; status reads 0 and message null until set.
 */
namespace TelbeDex
{
    public class EInvoiceAPICallResponse
    {
        public int iStatus { get; set; }
        public string message { get; set; }
    }
}
