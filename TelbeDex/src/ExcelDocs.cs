/*
 * Holds one document-range row with from and to numbers and counts. Nothing keeps
 * CancelledVouchers at or below TotalVouchers.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class ExcelDocs
    {
        public string NatureofDocument { get; set; }
        /// <summary>
        /// The range ends are strings, so an ordinal comparison would put "10" before "9".
        /// </summary>
        public string VoucherNoFrom { get; set; }
        public string VoucherNoTo { get; set; }
        public int TotalVouchers { get; set; }
        public int CancelledVouchers { get; set; }
    }
}
