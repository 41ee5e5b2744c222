/*
 * Defines small id-and-name holders, a name with a decimal value, and a settings record with
 * decimal tolerances, all as plain auto-properties. IDNameTag carries XmlSerializer element names
 * that differ from its property names, so XML read through Returns maps VType onto Id and InvNo
 * onto Name.
 */
using System;

namespace TelbeDex
{
    /// <summary>
    /// Carries both an int Id and a long LId, set independently of each other.
    /// </summary>
    public class IDName
    {
        public int Id
        {
            get;
            set;
        }
        public long LId
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public IDName() { }

    }
    public class IDNameTag
    {
        /// <summary>
        /// The VType element maps to Id; a VType value that is not an integer makes XmlSerializer
        /// throw while reading.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "VType")]
        public int Id
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement(ElementName = "InvNo")]
        public string Name
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement(ElementName = "Tag")]
        public string Tag
        {
            get;
            set;
        }
        /// <summary>
        /// TypeofTaxpayers is a string here, while EWayBillExcelJSON and GSTPreferences hold it as
        /// an int.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "TypeofTaxpayers")]
        public string TypeofTaxpayers
        {
            get;
            set;
        }
        public IDNameTag() { }

    }
    public class NameValue
    {
        public string Name
        {
            get;
            set;
        }
        public Decimal Value
        {
            get;
            set;
        }
        public NameValue() { }
    }
    public partial class RecoSettings
    {
        public string sColName { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal TaxableValue { get; set; }
        /// <summary>
        /// IgnoreSpecialChar and ReconcilePAN are decimal, not bool, so the type itself places no
        /// limit on their values.
        /// </summary>
        public decimal IgnoreSpecialChar { get; set; }
        public decimal ReconcilePAN { get; set; }

        public RecoSettings() { }

    }
}
