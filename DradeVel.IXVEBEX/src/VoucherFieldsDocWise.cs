using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// Groups one document's fields into header, body and footer lists, so header and footer stay
    /// separate from the item lines.
    /// </summary>
    public class VoucherFieldsDocWise
    {
        /// <summary>
        /// Doc Wise Header Fields
        /// </summary>
        public List<VoucherFields> HeaderData { get; set; }
        /// <summary>
        /// Doc Wise Body Fields
        /// </summary>
        public List<VoucherLineWise> BodyData { get; set; }
        /// <summary>
        /// Doc Wise Footer Fields
        /// </summary>
        public List<VoucherFields> FooterData { get; set; }
        /// <summary>
        /// Doc Wise DocumentNo
        /// </summary>
        public string sDocNo { get; set; }
        /// <summary>
        /// Fields Line No
        /// </summary>
        public int iLineNo { get; set; }       
    }
}
