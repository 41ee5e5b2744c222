/*
 * Holds one voucher record with its type, number, document nature and status ints. The suspended
 * and amended markers are ints starting at 0 rather than bools.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class VoucherDocs
    {
        public int VoucherType { get; set; }
        public string VoucherNo { get; set; }
        public string NatureofDocument { get; set; }
        public int NumericPrefix { get; set; }
        public int iStatus { get; set; }
        public int SuspendedDoc { get; set; }
        public int AmendedDoc { get; set; }
        public int AmendedDocDiffMonth { get; set; }
    }
}
