using System;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// One voucher or master field, carrying both its definition and the value read for it.
    /// </summary>
    public class VoucherFields
    {
        /// <summary>
        /// Field Id
        /// </summary>
        public int iFieldId { get; set; }
        /// <summary>
        /// Field Caption
        /// </summary>
        public string sCaption { get; set; }
        /// <summary>
        /// DataType Id
        /// </summary>
        public int iDataTypeId { get; set; }
        /// <summary>
        /// Field Name
        /// </summary>
        public string sFieldName { get; set; }
        /// <summary>
        /// Field Type
        /// </summary>
        public int iFieldType { get; set; }

        /// <summary>
        /// Master Link Id
        /// </summary>
        public int iMasterLinkId { get; set; }
        /// <summary>
        /// Defualt Field Values
        /// </summary>
        public string sDefaultValues { get; set; }
        /// <summary>
        /// Field Values
        /// </summary>
        public string sFieldValue { get; set; }
        /// <summary>
        /// Field Is Mandatory or not
        /// </summary>
        public int bMandatory { get; set; }
    }
}
