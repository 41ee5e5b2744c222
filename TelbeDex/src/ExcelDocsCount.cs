/*
 * Holds one voucher entry for counting. VoucherType and the other flags are ints, and VoucherNo is
 * free text with no format check.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class ExcelDocsCount
    {
        public int VoucherType { get; set; }
        public string VoucherNo { get; set; }
        public int TypeofDeliveryNote { get; set; }
        public int NumericPrefix { get; set; }
        public int SuspendedDoc { get; set; }
    }
}
