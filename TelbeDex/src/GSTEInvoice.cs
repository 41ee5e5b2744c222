/*
 * Holds login values, dispatch option settings and a tag master id with its name.
 */
namespace TelbeDex
{
    public class GSTEInvoice
    {
        public int iEInvoiceId { get; set; }
        /// <summary>
        /// The dispatch options are ints, not bools, and both read 0 when unset.
        /// </summary>
        public int iDispatchDetails { get; set; }
        public int iDispatchSeparateMaster { get; set; }
        public string sUserName { get; set; }
        public string sPassword { get; set; }
        public int iTagMasterId { get; set; }
        public string sTagMasterName { get; set; }
        public string sGSTIN { get; set; }
    }
}
