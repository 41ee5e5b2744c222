/*
 * Describes how one target field maps to a source: names on both sides, source and join table
 * keys, an int data type code, a mandatory flag, and a list for error text.
 */
using System.Collections.Generic;

namespace TelbeDex
{
    public class EInvoiceMapping
    {
        public int iEInvoiceId { get; set; }
        public int iEInvoiceSId { get; set; }
        public int iEInvoiceSDId { get; set; }
        public string sEInvoiceName { get; set; }
        public string sEInvoiceColumn { get; set; }
        public string sFocusFieldName { get; set; }
        public string sColumn { get; set; }
        public string sFocusMasterFieldName { get; set; }
        public string sMasterColumn { get; set; }
        public string sTableName { get; set; }
        public string sTablePkey { get; set; }
        public string sJoinTableName { get; set; }
        public string sJoinPKey { get; set; }
        public int iHBSFM { get; set; }
        public int iBDSIPRE { get; set; }
        /// <summary>
        /// iDataType is an int code whose values are not defined in this class.
        /// </summary>
        public int iDataType { get; set; }

        public int iExtraTag { get; set; }
        public bool bMandatory { get; set; }
        public string sFocusTagName { get; set; }
        public string sFocusTagColumnName { get; set; }
        /// <summary>
        /// error starts null; create the list before adding messages to it.
        /// </summary>
        public List<string> error { get; set; }
    }
}
