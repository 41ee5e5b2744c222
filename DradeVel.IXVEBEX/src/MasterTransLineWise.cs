using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// Holds one master row: its field values together with the line number they came from.
    /// </summary>
    public class MasterTransLineWise
    {
        /// <summary>
        /// Row wise all master value
        /// </summary>
        public List<VoucherFields> RowData { get; set; }

        /// <summary>
        /// Master Fields Line No
        /// </summary>
        public int iLineNo { get; set; }
    }
}
