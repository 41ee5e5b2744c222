/*
 * Maps GST section parameters to voucher fields and accounts. GSTFieldsMapping ties a section id
 * and parameter name to a column, table, primary key and optional join table and key, plus debit
 * and credit accounts and data type codes; GSTFieldAccounts keeps only the account part of that
 * mapping. ExtraFieldCreation describes an extra field to create entirely in strings and bools,
 * and FMasterFields groups mappings under one master type.
 */
using System;
using System.Collections.Generic;

namespace DradeVel.DataStructs
{
    public partial class GSTFieldsMapping
    {
        public int iSDId { get; set; } //SDId
        public int iSId { get; set; }
        public string sParameterName { get; set; }
        public string sFocusFieldName { get; set; }
        public int iFieldPosition { get; set; }
        public string sColumn { get; set; }
        public string sTableName { get; set; }
        public string sTablePkey { get; set; }

        public string sJoinTableName { get; set; }
        public string sJoinPKey { get; set; }

        //GSTFieldAccounts
        public int iSAId { get; set; }
        /// <summary>
        /// Same names as in GSTFieldAccounts below, which repeats iSAId, iSId and sParameterName
        /// with these two accounts.
        /// </summary>
        public int iDrAccount { get; set; }
        public int iCrAccount { get; set; }
        public int iHBSFM { get; set; } //HBSFMID
        public string sFocusFieldCaption { get; set; }
        public bool bCustField { get; set; }
        public int iDataType { get; set; } //1:String,2:Date,3:numeric;
        public int iMasterLink { get; set; }
        public int iMasterDataType { get; set; }  //1:String,2:Date,3:numeric
        public int iFieldId { get; set; }
        public string sDefaultValue { get; set; }


    }

    public class GSTFieldAccounts
    {
        public int iSAId { get; set; }
        public int iSId { get; set; }
        public string sParameterName { get; set; }

        public int iDrAccount { get; set; }
        public int iCrAccount { get; set; }

    }

    public class ExtraFieldCreation
    {
        public string Vtype { get; set; }
        public bool bMasterVoucher { get; set; }
        public bool bHdrBdy { get; set; }
        public string sTblNameH { get; set; }
        public string sTblNameB { get; set; }
        public string sDisplayName { get; set; }
        public string sColname { get; set; }
        public string sGroupName { get; set; }
        public string sfieldtype { get; set; }
        public string DisplayIn { get; set; }
        /// <summary>
        /// Length is a string, not an int, as is sDataType.
        /// </summary>
        public string strlength { get; set; }
        public string sDataType { get; set; }
        public string sPreFormula { get; set; }
        public bool bMultiBType { get; set; }
    }

    public class FMasterFields
    {
        //used for storing multiple controls in form of table
        public int iMasterType { get; set; }
        /// <summary>
        /// Null until assigned, like the other list properties in these classes.
        /// </summary>
        public List<GSTFieldsMapping> MFields { get; set; }
    }
}
