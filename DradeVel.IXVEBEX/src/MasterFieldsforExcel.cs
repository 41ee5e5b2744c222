using System;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// Describes one master field for spreadsheet use, with caption, data type, visibility and
    /// mandatory flag.
    /// </summary>
    public class MasterFieldsforExcel
    {
        /// <summary>
        /// Field Id
        /// </summary>
        public int iFieldId { get; set; }
        
        /// <summary>
        /// Field Name
        /// </summary>
        public string sFieldName { get; set; }      

        /// <summary>
        /// Field Caption
        /// </summary>
        public string sCaption { get; set; }
        /// <summary>
        /// Data Type Id
        /// </summary>
        public int iDataTypeId { get; set; }
        /// <summary>
        /// Hidden
        /// </summary>
        public int iHidden { get; set; }
        /// <summary>
        /// Field IsMandatory
        /// </summary>
        public int bMandatory { get; set; }
    }
}
