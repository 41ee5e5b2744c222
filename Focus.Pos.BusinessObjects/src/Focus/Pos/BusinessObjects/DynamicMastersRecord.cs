/*
 * Describes a dynamic master type by id and name, with its fields given three ways: plain id/name
 * pairs, pairs extended with a data type, and template fields. A separate GST summary record keeps
 * string members beside decimal values for GST, CGST, SGST, taxable and cess amounts. Every type
 * here is a data contract with no logic.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Dynamic Masters Record containing
    /// MasterTypeId, MasterTypeName,MasterFields
    /// </summary>
    [Serializable]
    [DataContract]
    public class DynamicMastersRecord
    {
        [DataMember]
        public int MasterTypeId { get; set; }
        [DataMember]
        public string MasterTypeName { get; set; }
        /// <summary>
        /// MasterFields and MasterField are independent arrays. Nothing keeps them in step, so a
        /// change to one is not reflected in the other.
        /// </summary>
        [DataMember]
        public IdNamePair[] MasterFields { get; set; }
        [DataMember]
        public MasterFieldInfo[] MasterField { get; set; }
        [DataMember]
        public TemplateFields[] MasterFieldsTemplate { get; set; }
    }

    /// <summary>
    /// Adds DataType to the members inherited from IdNamePair, so an instance can be used wherever
    /// an IdNamePair is expected.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MasterFieldInfo : IdNamePair
    {
        [DataMember]
        public MasterDataType DataType { get; set; }
    }

    [Serializable]
    [DataContract]
    public class GSTSummary
    {
        [DataMember]
        public string GST { get; set; }
        [DataMember]
        public decimal GSTInput { get; set; }
        [DataMember]
        public decimal GSTValue { get; set; }
        [DataMember]
        public string CGST { get; set; }
        [DataMember]
        public decimal CGSTInput { get; set; }
        [DataMember]
        public decimal CGSTValue { get; set; }
        [DataMember]
        public string SGST { get; set; }
        [DataMember]
        public decimal SGSTInput { get; set; }
        [DataMember]
        public decimal SGSTValue { get; set; }
        [DataMember]
        public string Taxable { get; set; }
        [DataMember]
        public decimal TaxableValue { get; set; }

        [DataMember]
        public decimal CessValue { get; set; }
        [DataMember]
        public string TaxableWithoutCess { get; set; }
        [DataMember]
        public decimal TaxableValueWithoutCess { get; set; }
    }
}
