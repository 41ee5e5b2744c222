/*
 * Groups four sets of nil-rated, exempted and non-GST totals, one per inter-state or intra-state
 * and registered or unregistered combination.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class ExcelEXEMP
    {
        /// <summary>
        /// All four start null, so reading NilRated before a details object is assigned throws
        /// NullReferenceException.
        /// </summary>
        public ExcelEXEMPDetails InterStateRegisteredExemp { get; set; }
        public ExcelEXEMPDetails IntraStateRegisteredExemp { get; set; }
        public ExcelEXEMPDetails InterStateUnRegisteredExemp { get; set; }
        public ExcelEXEMPDetails IntraStateUnRegisteredExemp { get; set; }
    }

    public class ExcelEXEMPDetails
    {
        public double NilRated { get; set; }
        public double Exempted { get; set; }
        public double NonGST { get; set; }
    }
}
