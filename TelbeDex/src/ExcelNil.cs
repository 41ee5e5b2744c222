/*
 * Groups two NilDetails sets, each holding cpddr and nil-rated, exempted and non-GST amounts as
 * doubles that start at 0.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class ExcelNil
    {
        /// <summary>
        /// Both properties start null, so a caller must assign a NilDetails before reading its
        /// amounts.
        /// </summary>
        public NilDetails InterStateRegisteredExemp { get; set; }
        public NilDetails IntraStateRegisteredExemp { get; set; }
    }

    public class NilDetails
    {
        public double cpddr { get; set; }
        public double NilRated { get; set; }
        public double Exempted { get; set; }
        public double NonGST { get; set; }
    }
}
