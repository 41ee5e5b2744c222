/*
 * Carries one field's description between layers as a serializable data contract. Every property
 * is a [DataMember], so a DataContractSerializer writes them all, and [Serializable] also lets the
 * type pass through serializers that rely on that attribute. Master.GetFieldsDtls builds instances
 * from a master's tabs, tables and fields and fills only the id, name, caption, table, data type,
 * default value and link master id. Every other member keeps its default of false, 0, 0.0 or null.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field as the pick lists show it (caption, name, table, link).
    /// </summary>
    [Serializable, DataContract]
    public class FieldsDtls
    {
        [DataMember]
        public string Caption { get; set; }

        /// <summary>
        /// Master.GetFieldsDtls copies the source field's DataTypeId into this property, not into
        /// DataTypeId below, so on objects it builds DataTypeId stays 0.
        /// </summary>
        [DataMember]
        public int DataType { get; set; }

        [DataMember]
        public string DefaultValue { get; set; }

        [DataMember]
        public string DisplayMenmber { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public string ValueMember { get; set; }

        [DataMember]
        public int linkMasterID { get; set; }

        // The quick create's field settings (cCore_MasterFields, cCore_Fields.iDataTypeId).
        [DataMember]
        public bool IsAuditTrail { get; set; }

        [DataMember]
        public int DisplayControlId { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public int DataTypeId { get; set; }

        [DataMember]
        public string ExternalTableName { get; set; }

        [DataMember]
        public string MandatoryFields { get; set; }

        [DataMember]
        public bool IsMandatory { get; set; }

        [DataMember]
        public bool MandatoryRevision { get; set; }

        [DataMember]
        public string ToolTip { get; set; }

        [DataMember]
        public string BannerText { get; set; }

        /// <summary>
        /// MinVal and MaxVal are doubles here, as in FormFields, and nothing in this type checks
        /// that MinVal is not above MaxVal.
        /// </summary>
        [DataMember]
        public double MinVal { get; set; }

        [DataMember]
        public double MaxVal { get; set; }

        [DataMember]
        public int MaxSize { get; set; }

        [DataMember]
        public bool ReadOnly { get; set; }

        /// <summary>The field's behaviour (5: an incremental field).</summary>
        [DataMember]
        public int Behaviour { get; set; }

        [DataMember]
        public bool IsMainTable { get; set; }

        [DataMember]
        public string RegularExpression { get; set; }

        [DataMember]
        public string ErrorMessege { get; set; }

        [DataMember]
        public int RowSpan { get; set; }

        /// <summary>The field's filter rows (cCore_MasterFieldsFilter).</summary>
        [DataMember]
        public FilterCriteria[] QcFieldCriteria { get; set; }
    }
}
