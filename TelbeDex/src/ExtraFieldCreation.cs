/*
 * Describes one extra field to be created: voucher type, header and body table names, display
 * name, column, group and type settings, as plain properties.
 */
namespace TelbeDex
{
    public class ExtraFieldCreation
    {
        /// <summary>
        /// Vtype is a string here, unlike the int voucher type fields in EInvoice and
        /// VoucherMapping.
        /// </summary>
        public string Vtype { get; set; }
        public bool bMasterVoucher { get; set; }
        /// <summary>
        /// Both table names, sTblNameH and sTblNameB, are stored together with the bHdrBdy flag;
        /// this class does not pick one.
        /// </summary>
        public bool bHdrBdy { get; set; }
        public string sTblNameH { get; set; }
        public string sTblNameB { get; set; }
        public string sDisplayName { get; set; }
        public string sColname { get; set; }
        public string sGroupName { get; set; }
        public string sfieldtype { get; set; }
        public string DisplayIn { get; set; }
        /// <summary>
        /// Length and data type are strings, so a consumer must parse a numeric length itself.
        /// </summary>
        public string strlength { get; set; }
        public string sDataType { get; set; }
        public string sPreFormula { get; set; }
        public bool bMultiBType { get; set; }
        public string InputStyle { get; set; }
    }
}
