/*
 * Holds every setting of one voucher field as a data contract that is copied, serialized and read
 * back. The copy constructor duplicates the settings up to iPrevDataTypeId. Three get-only
 * properties, none of them a data member, give the name and derive the bare field id and the level
 * from iFieldId. iFieldId therefore packs two things: the low 24 bits are the id and three higher
 * bits mark the level, so code that sets it decides both derived values at once.
 */
using System;
using System.Runtime.Serialization;
using Focus.Masters.DataStructs;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The settings of one voucher field as a voucher view shows it.
    /// </summary>
    [Serializable, DataContract]
    public class VWVoucherFields
    {
        /// <summary>
        /// Declaring the copy constructor removes the implicit parameterless one, so this keeps new
        /// VWVoucherFields() available, with every member at its type default (null, 0 or false).
        /// DataContractSerializer creates objects without calling any constructor, so code placed
        /// here would not run for deserialized fields.
        /// </summary>
        public VWVoucherFields()
        {
        }

        /// <summary>
        /// A copy of objField's settings; arrays and the tag are shared with it, not cloned.
        /// </summary>
        public VWVoucherFields(VWVoucherFields objField)
        {
            // objField is dereferenced at once, so a null argument throws NullReferenceException
            // before anything is copied. Value members (ints, bytes, bools, the doubles and the
            // decimal) are copied outright, and strings are immutable, so sharing them changes
            // nothing.
            sDefaultValue = objField.sDefaultValue;
            sColumnToType = objField.sColumnToType;
            iMaxSize = objField.iMaxSize;
            bReadOnly = objField.bReadOnly;
            bHidden = objField.bHidden;
            FormulaBehaviour = objField.FormulaBehaviour;
            sCaption = objField.sCaption;
            sFieldName = objField.sFieldName;
            iVoucherType = objField.iVoucherType;
            iDataTypeId = objField.iDataTypeId;
            bBody = objField.bBody;
            iMasterLink = objField.iMasterLink;
            sGroupName = objField.sGroupName;
            sExternalTableName = objField.sExternalTableName;
            sExternalDisplayMember = objField.sExternalDisplayMember;
            sExternalValueMember = objField.sExternalValueMember;
            iMasterTypeId = objField.iMasterTypeId;
            iNoDecimal = objField.iNoDecimal;
            Tag = objField.Tag;
            iColMap = objField.iColMap;
            iFieldId = objField.iFieldId;
            dMinimumValue = objField.dMinimumValue;
            dMaximumValue = objField.dMaximumValue;
            sFormula = objField.sFormula;
            sPreload = objField.sPreload;
            sRestrictFormula = objField.sRestrictFormula;
            sEntryValidation = objField.sEntryValidation;
            iRoundOff = objField.iRoundOff;
            sRestrictMessage = objField.sRestrictMessage;
            sValidationMessage = objField.sValidationMessage;
            iAddToNet = objField.iAddToNet;
            iAddToStock = objField.iAddToStock;
            sRegularExpression = objField.sRegularExpression;
            sErrorMessage = objField.sErrorMessage;
            sVariableName = objField.sVariableName;
            bMandatory = objField.bMandatory;
            iFieldOrder = objField.iFieldOrder;
            iDebitAccount = objField.iDebitAccount;
            iCreditAccount = objField.iCreditAccount;
            iDebitAccountType = objField.iDebitAccountType;
            iCreditAccountType = objField.iCreditAccountType;
            bPostToAccount = objField.bPostToAccount;
            // Replacing an element, such as ArrRules[0], through either field changes both.
            // Assigning a new array to one field's property detaches it from the other.
            ArrFilterCriteria = objField.ArrFilterCriteria;
            ArrRules = objField.ArrRules;
            ArrExternalModules = objField.ArrExternalModules;
            bValueInBaseCurrency = objField.bValueInBaseCurrency;
            iBehaviour = objField.iBehaviour;
            iPosition = objField.iPosition;
            fRoundOffTo = objField.fRoundOffTo;
            bHideNetFromSummary = objField.bHideNetFromSummary;
            sFilterCondition = objField.sFilterCondition;
            iApportion = objField.iApportion;
            sDrAccVariable = objField.sDrAccVariable;
            sCrAccVariable = objField.sCrAccVariable;
            iFieldBehaviour = objField.iFieldBehaviour;
            bClearDate = objField.bClearDate;
            bMandatoryView = objField.bMandatoryView;
            iColSpan = objField.iColSpan;
            iPrevDataTypeId = objField.iPrevDataTypeId;
        }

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

        /// <summary>
        /// A byte, while iPrevDataTypeId is an int. Copying this value into that one widens it
        /// without loss, but putting an int value here needs a cast that keeps only the low 8 bits,
        /// so 300 would become 44 unchecked.
        /// </summary>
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

        /// <summary>
        /// Typed object, so DataContractSerializer can write it only when its runtime type is a
        /// primitive or a declared known type; any other type makes serialization throw. Null
        /// serializes without trouble.
        /// </summary>
        [DataMember]
        public object Tag { get; set; }

        [DataMember]
        public int iColMap { get; set; }

        /// <summary>
        /// A packed value read by VoucherFieldsId and Type below. Bits 0 to 23 hold the id and bits
        /// 24, 26 and 27 are the level marks, so 0x01000005 reads as id 5 with Type 2. A raw id
        /// above 0xFFFFFF would spill into the level bits and change Type.
        /// </summary>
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

        /// <summary>
        /// A short, so the order runs from -32768 to 32767, not over the full int range.
        /// </summary>
        [DataMember]
        public short iFieldOrder { get; set; }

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

        /// <summary>
        /// A decimal, unlike the double minimum and maximum, so a round-off step such as 0.05 is
        /// held exactly.
        /// </summary>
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

        /// <summary>
        /// The copy constructor does not assign this member or any below it, down to
        /// bAllowInNarration, so a copy has them at their defaults: bDefault is false, iViewFieldId
        /// is 0, and biFont, sToolTip, IncrementalSeries and InfoDateTimeFormat are null. A member
        /// reaches copies only when it is assigned there.
        /// </summary>
        [DataMember]
        public bool bDefault { get; set; }

        [DataMember]
        public int iViewFieldId { get; set; }

        [DataMember]
        public int iDisplayControlType { get; set; }

        [DataMember]
        public int iCalenderType { get; set; }

        [DataMember]
        public string sToolTip { get; set; }

        [DataMember]
        public string sBannerText { get; set; }

        [DataMember]
        public int iRowSpan { get; set; }

        [DataMember]
        public byte iCharacterCasing { get; set; }

        [DataMember]
        public int iTextAlign { get; set; }

        /// <summary>
        /// Raw bytes whose layout is not defined here. DataContractSerializer writes a byte array
        /// as a single base64 value rather than as separate elements.
        /// </summary>
        [DataMember]
        public byte[] biFont { get; set; }

        [DataMember]
        public int iBackColor { get; set; }

        [DataMember]
        public bool bExternalModuleAttached { get; set; }

        [DataMember]
        public bool bRuleAttached { get; set; }

        [DataMember]
        public string sMandatoryFields { get; set; }

        [DataMember]
        public bool bInformationField { get; set; }

        [DataMember]
        public bool bSpellCheck { get; set; }

        [DataMember]
        public bool bAuditTrial { get; set; }

        [DataMember]
        public bool bNotAvailableForReports { get; set; }

        [DataMember]
        public bool bMergeField { get; set; }

        [DataMember]
        public bool bMassUpdate { get; set; }

        [DataMember]
        public bool bCannotBeExported { get; set; }

        [DataMember]
        public bool bCannotBeImported { get; set; }

        [DataMember]
        public bool bWordWrap { get; set; }

        [DataMember]
        public int iScrollBar { get; set; }

        [DataMember]
        public int iIntervalValue { get; set; }

        [DataMember]
        public int iUnique { get; set; }

        [DataMember]
        public string sDataType { get; set; }

        [DataMember]
        public int iColumnWidth { get; set; }

        /// <summary>
        /// A 64-bit long, unlike the int account members above it.
        /// </summary>
        [DataMember]
        public long AccTypes { get; set; }

        [DataMember]
        public bool bAllowDebitAccount { get; set; }

        [DataMember]
        public bool bAllowCreditAccount { get; set; }

        [DataMember]
        public bool bDisplayInBaseCurrency { get; set; }

        [DataMember]
        public VWVoucherSeries[] IncrementalSeries { get; set; }

        [DataMember]
        public byte iVoucherFieldType { get; set; }

        [DataMember]
        public string sAlias { get; set; }

        [DataMember]
        public int iUniqueId { get; set; }

        [DataMember]
        public bool bCreateMap { get; set; }

        [DataMember]
        public int iAltLanguageId { get; set; }

        [DataMember]
        public string sColumnFromType { get; set; }

        [DataMember]
        public System.Globalization.DateTimeFormatInfo InfoDateTimeFormat { get; set; }

        // 008's PDC conversion: whether the field goes into the narration (such fields are left
        // out of the PDC list), and the field as its form fields read it: the name, the id
        // without its level bits, and where it stands by those bits (1 header extra 0x04000000,
        // 2 body extra 0x01000000, 3 the body's second extra 0x08000000, else 0).
        [DataMember]
        public bool bAllowInNarration { get; set; }

        /// <summary>
        /// Get-only and without DataMember, so it is not serialized. It always returns the current
        /// sFieldName, null included.
        /// </summary>
        public string FieldName
        {
            get { return sFieldName; }
        }

        /// <summary>
        /// Clears the top 8 bits and keeps the low 24, so 0x04000012 gives 0x12, which is 18. A
        /// negative iFieldId still yields a value from 0 to 16777215, because the mask drops the
        /// sign bit.
        /// </summary>
        public int VoucherFieldsId
        {
            get { return iFieldId & 0x00FFFFFF; }
        }

        /// <summary>
        /// Not serialized; it is worked out from iFieldId on each read, so it follows any change to
        /// iFieldId.
        /// </summary>
        public int Type
        {
            get
            {
                // The checks run in this order and the first set bit wins, so 0x05000003, which
                // has both 0x04000000 and 0x01000000 set, returns 1, not 2. A mask result here is
                // never negative, so > 0 only tests whether the bit is set.
                if ((iFieldId & 0x04000000) > 0)
                    return 1;
                if ((iFieldId & 0x01000000) > 0)
                    return 2;
                if ((iFieldId & 0x08000000) > 0)
                    return 3;
                // Reached when none of the three bits is set, as in 0x00000012. Bit 0x02000000 and
                // the bits above 0x08000000 are not examined, so 0x02000012 also gives 0.
                return 0;
            }
        }
    }
}
