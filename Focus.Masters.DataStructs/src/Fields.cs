/*
 * Gathers every setting of one field. These cover identity and placement, appearance, validation,
 * links to other masters, customer portal and import/export flags, date alerts, and user or role
 * selection. It also holds child arrays of external modules, increment segments, filter criteria,
 * language details, mandatory values and rules. ExternalModules and FieldIncrement objects nest
 * inside it, so a serialized Fields carries them inline. Every array is null until filled, not
 * empty, so check each one before use.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field of a master's tab/table (cCore_Fields, cCore_FieldsView): how it shows, checks and links.
    /// </summary>
    [Serializable, DataContract]
    public class Fields
    {
        /// <summary>
        /// AlertType, AlertRecurrenceType, SendDateAlert, NoOfDays and IntervalValue are separate
        /// members; nothing here requires them to be set together.
        /// </summary>
        [DataMember]
        public short AlertRecurrenceType { get; set; }

        [DataMember]
        public short AlertType { get; set; }

        [DataMember]
        public string Alias { get; set; }

        [DataMember]
        public bool AllowAsParameter { get; set; }

        /// <summary>
        /// Spelled as it stands, as in FieldInfo; the property name is the serialized name, so
        /// renaming it breaks matching with existing data.
        /// </summary>
        [DataMember]
        public bool AuditTrial { get; set; }

        [DataMember]
        public bool AvailableinCustomerPortal { get; set; }

        [DataMember]
        public string BackColor { get; set; }

        [DataMember]
        public string BannerText { get; set; }

        [DataMember]
        public int Behaviour { get; set; }

        [DataMember]
        public bool CannotBeExported { get; set; }

        [DataMember]
        public bool CannotBeImported { get; set; }

        [DataMember]
        public int CharacterCasing { get; set; }

        /// <summary>
        /// ColumnSpan and RowSpan are ints with no range check here, so 0 or negative values pass
        /// through unchanged.
        /// </summary>
        [DataMember]
        public int ColumnSpan { get; set; }

        [DataMember]
        public bool CopyFromParent { get; set; }

        [DataMember]
        public int DataTypeId { get; set; }

        [DataMember]
        public string DefaultValue { get; set; }

        [DataMember]
        public int DisplayControlId { get; set; }

        [DataMember]
        public bool DonotAllowSearch { get; set; }

        [DataMember]
        public bool EditableinCustomerPortal { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// This flag and the one below are set independently of the ExternalModules array; neither
        /// is derived from the other.
        /// </summary>
        [DataMember]
        public bool ExternalModuleAttachedOnField { get; set; }

        [DataMember]
        public bool ExternalModuleAttachedOnViewField { get; set; }

        [DataMember]
        public ExternalModules[] ExternalModules { get; set; }

        [DataMember]
        public string FieldCaption { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public FieldIncrement[] FieldIncrement { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public int FieldOrder { get; set; }

        [DataMember]
        public int FieldViewId { get; set; }

        [DataMember]
        public FilterCriteria[] FilterCriteria { get; set; }

        /// <summary>
        /// Raw bytes whose layout is decided by the code that writes them; nothing in this class
        /// reads them.
        /// </summary>
        [DataMember]
        public byte[] Font { get; set; }

        [DataMember]
        public bool HiddenInGroup { get; set; }

        [DataMember]
        public byte IncludeGroups { get; set; }

        [DataMember]
        public bool IncludeInQuickCreate { get; set; }

        [DataMember]
        public bool InformationField { get; set; }

        [DataMember]
        public bool InternalStdField { get; set; }

        [DataMember]
        public int IntervalValue { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public bool IsMandatory { get; set; }

        [DataMember]
        public LanguageDtls[] LanguageDtls { get; set; }

        [DataMember]
        public string LinkDisplayField { get; set; }

        [DataMember]
        public string LinkMaster { get; set; }

        [DataMember]
        public int LinkMasterId { get; set; }

        [DataMember]
        public string LinkValueField { get; set; }

        [DataMember]
        public string MandatoryFields { get; set; }

        [DataMember]
        public bool MandatoryInGroup { get; set; }

        [DataMember]
        public bool MandatoryRevision { get; set; }

        [DataMember]
        public FieldsDtls[] MandatoryValues { get; set; }

        [DataMember]
        public bool MassUpdate { get; set; }

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public int MaxSize { get; set; }

        /// <summary>
        /// MinVal and MaxVal are doubles with no check between them, so a range of 10 to 5 is
        /// carried exactly as given.
        /// </summary>
        [DataMember]
        public double MaxVal { get; set; }

        [DataMember]
        public bool MergeField { get; set; }

        [DataMember]
        public double MinVal { get; set; }

        [DataMember]
        public int NoOfDays { get; set; }

        [DataMember]
        public bool NotAvailableForReports { get; set; }

        /// <summary>
        /// Kept separate from FieldId; nothing here copies one into the other, and the same holds
        /// for OldLinkMasterId and OldFieldViewId.
        /// </summary>
        [DataMember]
        public int OldFieldId { get; set; }

        [DataMember]
        public int OldLinkMasterId { get; set; }

        [DataMember]
        public bool PartOfBillingAddress { get; set; }

        [DataMember]
        public bool PartOfDeliveryAddress { get; set; }

        [DataMember]
        public bool ReadOnly { get; set; }

        [DataMember]
        public string RegularExpression { get; set; }

        [DataMember]
        public int RowSpan { get; set; }

        /// <summary>
        /// Like the external module flags, these two are set independently of the Rules array.
        /// </summary>
        [DataMember]
        public bool RuleAttachedOnField { get; set; }

        [DataMember]
        public bool RuleAttachedOnViewField { get; set; }

        [DataMember]
        public Rules[] Rules { get; set; }

        [DataMember]
        public byte ScrollBar { get; set; }

        [DataMember]
        public bool SendDateAlert { get; set; }

        [DataMember]
        public bool SpellCheck { get; set; }

        [DataMember]
        public int TableId { get; set; }

        [DataMember]
        public int TemplateId { get; set; }

        [DataMember]
        public int TextAlign { get; set; }

        [DataMember]
        public string ToolTip { get; set; }

        /// <summary>
        /// One int id, a string of values and a short selection flag; nothing here checks how they
        /// combine.
        /// </summary>
        [DataMember]
        public int UserOrRoleId { get; set; }

        [DataMember]
        public string UserOrRoleIdVals { get; set; }

        [DataMember]
        public short UserOrRoleSelectionFlag { get; set; }

        [DataMember]
        public string Variable { get; set; }

        /// <summary>
        /// Free text carried as a string; nothing in this class parses or validates it.
        /// </summary>
        [DataMember]
        public string WhereCondition { get; set; }

        [DataMember]
        public bool WordWrap { get; set; }
    

        /// <summary>
        /// Declared last, out of alphabetical order; without an Order value, data contract
        /// serialization writes members alphabetically, so where it sits in the class does not
        /// change the serialized order.
        /// </summary>
        [DataMember]
        public int OldFieldViewId { get; set; }
    }
}
