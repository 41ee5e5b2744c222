/*
 * Describes one field of a form with its display, validation, alert, link and import/export
 * settings. It also holds the rules, external modules, field mappings, filter rows, increments and
 * per-language captions attached to the field. FormTables.Fields and FormEntryTable.FormFields
 * hold arrays of it. Many members match FieldsDtls by name, but AuditTrial and ErrorMessage are
 * spelled differently from IsAuditTrail and ErrorMessege there, so a copy by property name does
 * not carry those two across.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormFields
    {
        /// <summary>
        /// AlertRecurrenceType and AlertType are shorts, as is UserOrRoleSelectionFlag, so values
        /// above 32767 don't fit.
        /// </summary>
        [DataMember]
        public short AlertRecurrenceType { get; set; }

        [DataMember]
        public short AlertType { get; set; }

        [DataMember]
        public bool AuditTrial { get; set; }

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

        [DataMember]
        public int DataTypeId { get; set; }

        [DataMember]
        public string DefaultValue { get; set; }

        [DataMember]
        public int DisplayControlId { get; set; }

        [DataMember]
        public string DisplayMenmber { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// This flag is held apart from the ExternalModules array below, and nothing in this type
        /// keeps the two in step. The same holds for RuleAttachedOnField and Rules.
        /// </summary>
        [DataMember]
        public bool ExternalModuleAttachedOnField { get; set; }

        [DataMember]
        public FormsExternalModule[] ExternalModules { get; set; }

        [DataMember]
        public string ExternalTableName { get; set; }

        [DataMember]
        public string FieldCaption { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public FormsExMapping[] FieldMap { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public int FieldOrder { get; set; }

        [DataMember]
        public FilterCriteria[] FilterCriteria { get; set; }

        /// <summary>
        /// Font is a raw byte array, which a DataContractSerializer writes as base64 text. Its
        /// layout is set by the code that fills it.
        /// </summary>
        [DataMember]
        public byte[] Font { get; set; }

        [DataMember]
        public int FormId { get; set; }

        [DataMember]
        public bool InformationField { get; set; }

        [DataMember]
        public bool InternalStdField { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public bool IsMandatory { get; set; }

        /// <summary>
        /// LinkType and LinkTypeId are two separate ints, and linkMasterID is a third link value.
        /// None of them is checked against the others here.
        /// </summary>
        [DataMember]
        public int LinkType { get; set; }

        [DataMember]
        public int LinkTypeId { get; set; }

        [DataMember]
        public string MandatoryFields { get; set; }

        [DataMember]
        public bool MandatoryRevision { get; set; }

        [DataMember]
        public int MaxSize { get; set; }

        [DataMember]
        public double MaxVal { get; set; }

        [DataMember]
        public double MinVal { get; set; }

        [DataMember]
        public int NoOfDays { get; set; }

        [DataMember]
        public bool NotAvailableForReports { get; set; }

        [DataMember]
        public bool ReadOnly { get; set; }

        [DataMember]
        public string RegularExpression { get; set; }

        [DataMember]
        public bool RuleAttachedOnField { get; set; }

        [DataMember]
        public Rules[] Rules { get; set; }

        /// <summary>
        /// ScrollBar is a byte, so it holds 0 to 255.
        /// </summary>
        [DataMember]
        public byte ScrollBar { get; set; }

        [DataMember]
        public bool SendDateAlert { get; set; }

        [DataMember]
        public bool SpellCheck { get; set; }

        [DataMember]
        public int TableId { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public int TemplateId { get; set; }

        [DataMember]
        public int TextAlign { get; set; }

        [DataMember]
        public string ToolTip { get; set; }

        /// <summary>
        /// User or role ids are held here as one string, unlike FormViewDetails.UserOrRoleIds,
        /// which is an int array.
        /// </summary>
        [DataMember]
        public string UserOrRoleIdVals { get; set; }

        [DataMember]
        public short UserOrRoleSelectionFlag { get; set; }

        [DataMember]
        public string ValueMember { get; set; }

        [DataMember]
        public string Variable { get; set; }

        [DataMember]
        public bool WordWrap { get; set; }

        [DataMember]
        public int linkMasterID { get; set; }

        /// <summary>
        /// sFormula is kept as text, and nothing in this type parses it.
        /// </summary>
        [DataMember]
        public string sFormula { get; set; }

        [DataMember]
        public FieldIncrement[] FieldIncrement { get; set; }

        [DataMember]
        public FormLanguageDtls[] LanguageDtls { get; set; }
    }
}
