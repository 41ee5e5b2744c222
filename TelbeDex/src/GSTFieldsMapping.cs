/*
 * Describes one mapping from a parameter or target field to a source field. It holds display
 * captions, table and join keys, debit and credit account ids, and several bool flags.
 */
namespace TelbeDex
{
    public class GSTFieldsMapping
    {
        public int iSDId { get; set; }
        public int iSId { get; set; }
        public string sParameterName { get; set; }
        public string sEInvoiceName { get; set; }
        public string sEInvoiceCaption { get; set; }
        public string sFocusFieldName { get; set; }
        public string sFocusMasterFieldName { get; set; }

        /// <summary>
        /// sMasterTagId is a string, unlike the int iTagMasterId in GSTEInvoice and
        /// ReturnsCredentials, so moving the id between them needs conversion.
        /// </summary>
        public string sMasterTagId { get; set; }
        public string sMasterTagName { get; set; }
        public string sColumn { get; set; }
        public string sTableName { get; set; }
        public string sTablePkey { get; set; }
        public string sJoinTableName { get; set; }
        public string sJoinPKey { get; set; }
        public int iDrAccount { get; set; }
        public int iCrAccount { get; set; }
        /// <summary>
        /// The field, table, join, iHBSFM and iDataType properties share names and types with
        /// EInvoiceMapping, so those values copy across one to one.
        /// </summary>
        public int iHBSFM { get; set; }
        public int iDataType { get; set; }
        public bool bCustNorm { get; set; }
        public bool bCustDet { get; set; }
        public string sFocusFieldCaption { get; set; }
        public string sFocusMasterFieldCaption { get; set; }
        public bool bCustCheck { get; set; }
    }
}
