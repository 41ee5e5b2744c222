/*
 * Carries three string values for a cancel request; ewbNo is text, not a number, and each starts
 * null.
 */
namespace TelbeDex
{
    public class CancelEWaybillData
    {
        public string ewbNo { get; set; }
        public string cancelRsnCode { get; set; }
        public string cancelRmrk { get; set; }
    }
}
