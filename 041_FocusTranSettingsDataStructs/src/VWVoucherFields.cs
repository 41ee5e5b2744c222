using System;
using System.Runtime.Serialization;
using Focus.Masters.DataStructs;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherFields
    {
        [DataMember]
        public string sDefaultValue { get; set; }

        [DataMember]
        public string sColumnToType { get; set; }

        [DataMember]
        public int iMaxSize { get; set; }

        [DataMember]
        public bool bReadOnly { get; set; }

        [DataMember]
        public bool bHidden { get; set; }

        [DataMember]
        public int FormulaBehaviour { get; set; }

        [DataMember]
        public string sCaption { get; set; }

        [DataMember]
        public string sFieldName { get; set; }

        [DataMember]
        public int iVoucherType { get; set; }

        [DataMember]
        public byte iDataTypeId { get; set; }

        [DataMember]
        public bool bBody { get; set; }

        [DataMember]
        public int iMasterLink { get; set; }

        [DataMember]
        public string sGroupName { get; set; }

        [DataMember]
        public string sExternalTableName { get; set; }

        [DataMember]
        public string sExternalDisplayMember { get; set; }

        [DataMember]
        public string sExternalValueMember { get; set; }

        [DataMember]
        public int iMasterTypeId { get; set; }

        [DataMember]
        public int iNoDecimal { get; set; }

        [DataMember]
        public string Tag { get; set; }

        [DataMember]
        public int iColMap { get; set; }

        [DataMember]
        public int iFieldId { get; set; }

        [DataMember]
        public double dMinimumValue { get; set; }

        [DataMember]
        public double dMaximumValue { get; set; }

        [DataMember]
        public string sFormula { get; set; }

        [DataMember]
        public string sPreload { get; set; }

        [DataMember]
        public string sRestrictFormula { get; set; }

        [DataMember]
        public string sEntryValidation { get; set; }

        [DataMember]
        public byte iRoundOff { get; set; }

        [DataMember]
        public string sRestrictMessage { get; set; }

        [DataMember]
        public string sValidationMessage { get; set; }

        [DataMember]
        public byte iAddToNet { get; set; }

        [DataMember]
        public byte iAddToStock { get; set; }

        [DataMember]
        public string sRegularExpression { get; set; }

        [DataMember]
        public string sErrorMessage { get; set; }

        [DataMember]
        public string sVariableName { get; set; }

        [DataMember]
        public bool bMandatory { get; set; }

        [DataMember]
        public int iFieldOrder { get; set; }

        [DataMember]
        public int iDebitAccount { get; set; }

        [DataMember]
        public int iCreditAccount { get; set; }

        [DataMember]
        public int iDebitAccountType { get; set; }

        [DataMember]
        public int iCreditAccountType { get; set; }

        [DataMember]
        public bool bPostToAccount { get; set; }

        [DataMember]
        public FilterCriteria[] ArrFilterCriteria { get; set; }

        [DataMember]
        public Rules[] ArrRules { get; set; }

        [DataMember]
        public ExternalModules[] ArrExternalModules { get; set; }

        [DataMember]
        public bool bValueInBaseCurrency { get; set; }

        [DataMember]
        public byte iBehaviour { get; set; }

        [DataMember]
        public byte iPosition { get; set; }

        [DataMember]
        public decimal fRoundOffTo { get; set; }

        [DataMember]
        public bool bHideNetFromSummary { get; set; }

        [DataMember]
        public string sFilterCondition { get; set; }

        [DataMember]
        public int iApportion { get; set; }

        [DataMember]
        public string sDrAccVariable { get; set; }

        [DataMember]
        public string sCrAccVariable { get; set; }

        [DataMember]
        public int iFieldBehaviour { get; set; }

        [DataMember]
        public bool bClearDate { get; set; }

        [DataMember]
        public bool bMandatoryView { get; set; }

        [DataMember]
        public int iColSpan { get; set; }

        [DataMember]
        public int iPrevDataTypeId { get; set; }
    }
}
