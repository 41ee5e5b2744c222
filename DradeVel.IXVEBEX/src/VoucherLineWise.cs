using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// One body line of a document; each entry in the list is one field of that line.
    /// </summary>
    public class VoucherLineWise
    {
        /// <summary>
        /// Doc Wise Body Fields Line No
        /// </summary>
        public List<VoucherFields> BodyLineData { get; set; }
    }
}
