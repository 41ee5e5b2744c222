/*
 * Gathers the settings for creating one voucher extra field: group, caption, name, voucher type,
 * header or body placement, data type, size, default, formula, output and net-effect ids, accounts
 * and layout.
 */
namespace DradeVel.DataStructs
{
    public class ClsVoucherFieldsCreation
    {
        public string sGroupName { get; set; }
        public string sCaption { get; set; }
        public string sFieldName { get; set; }
        public int iVoucherType { get; set; }
        public int iDataTypeId { get; set; }
        public bool bBody { get; set; }
        public string sColumnToType { get; set; }
        public int iMaxSize { get; set; }
        public bool bReadOnly { get; set; }
        public int iMasterTypeId { get; set; }
        public int FormulaBehaviour { get; set; }
        public string sDefaultValue { get; set; }
        public int iDisplayControlId { get; set; }
        public bool bHidden { get; set; }
        public int iFieldTypeID { get; set; }
        public int iOutputCalculationId { get; set; }
        public string sFormula { get; set; }
        public int iEffectOnNetId { get; set; }
        public int iFieldBodyorFooter { get; set; }
        public bool bMandatory { get; set; }
        public int iDrAccount { get; set; }
        public int iCrAccount { get; set; }
        public string sMandatoryFields { get; set; }
        public int iMasterLink { get; set; }
        public int iNoDecimal { get; set; }
        public string sBehaviour { get; set; }
        /// <summary>
        /// iRowSpan, iBehaviour and iColSpan are bytes, so each holds only 0 to 255, while
        /// sBehaviour is a separate string.
        /// </summary>
        public byte iRowSpan { get; set; }
        public byte iBehaviour { get; set; }
        public byte iColSpan { get; set; }

        /// <summary>
        /// These four properties go together: an external table name, the display and value member
        /// names, and whether an external module is attached.
        /// </summary>
        public string sExternalDisplayMember { get; set; }
        public string sExternalTableName { get; set; }
        public string sExternalValueMember { get; set; }
        public bool bExternalModuleAttached { get; set; }
    }
}
