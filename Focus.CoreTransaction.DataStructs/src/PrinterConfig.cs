/*
 * Holds one printer setting row as a plain data contract with no behaviour of its own. Every
 * property carries DataMember, so DataContractSerializer writes and reads all of them.
 * Serializable also allows runtime binary serialization of the same fields.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// One POS printer setting row: which printer (and alternate/duplicate) prints a bill, order,
    /// void or settlement for a category, section, item, counter and order type.
    /// </summary>
    [Serializable, DataContract]
    public class PrinterConfig
    {
        /// <summary>
        /// When a member is missing from serialized input, its property keeps its default: zero for
        /// the ints and null for the strings.
        /// </summary>
        [DataMember]
        public int PrinterConfigId { get; set; }

        [DataMember]
        public int TypeId { get; set; }

        /// <summary>
        /// Unlike the other Id properties, this one is typed as the PrinterType enum rather than a
        /// raw int.
        /// </summary>
        [DataMember]
        public PrinterType PrinterTypeId { get; set; }

        [DataMember]
        public string TypeItem { get; set; }

        [DataMember]
        public int CategoryId { get; set; }

        [DataMember]
        public string CategoryName { get; set; }

        [DataMember]
        public int SectionId { get; set; }

        [DataMember]
        public string SectionName { get; set; }

        [DataMember]
        public int ItemId { get; set; }

        [DataMember]
        public string ItemName { get; set; }

        [DataMember]
        public string PrinterName { get; set; }

        [DataMember]
        public string AltPrinterName { get; set; }

        [DataMember]
        public string DupPrinterName { get; set; }

        [DataMember]
        public string PrinterStatus { get; set; }

        [DataMember]
        public int TemplateId { get; set; }

        [DataMember]
        public string TemplateName { get; set; }

        [DataMember]
        public int OrderType { get; set; }

        [DataMember]
        public string OrderName { get; set; }

        [DataMember]
        public string ButtonText { get; set; }

        [DataMember]
        public int CounterId { get; set; }

        [DataMember]
        public string CounterName { get; set; }
    }
}
