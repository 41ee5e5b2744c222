using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A print layout (report design) as the report service lists it (RDMethods.GetReportLayouts)
    /// and the settings export writes it. Its members come with the callers that read them.
    /// </summary>
    [Serializable, DataContract]
    public class LayoutInformation
    {
        /// <summary>
        /// The layout's id (iLayoutId of cCore_InvoiceLayout).
        /// </summary>
        [DataMember]
        public int LayoutId { get; set; }

        /// <summary>
        /// The layout itself: its name, report and design.
        /// </summary>
        [DataMember]
        public _Reports Layout { get; set; }

        /// <summary>
        /// The layout's pages with their controls (the voucher print reads the first).
        /// </summary>
        [DataMember]
        public LayoutPage[] Pages { get; set; }

        /// <summary>
        /// The voucher's attached documents (by field id) printed with it.
        /// </summary>
        [DataMember]
        public IdNamePair[] AttachDocuments { get; set; }

        /// <summary>
        /// The copies each print makes (0: one).
        /// </summary>
        [DataMember]
        public int NoOfCopies { get; set; }

        /// <summary>
        /// A suspended voucher prints its net without the suspended amount.
        /// </summary>
        [DataMember]
        public bool IsSuspendNet { get; set; }

        /// <summary>
        /// How a POS row's modifiers print, and whether their quantity is left out.
        /// </summary>
        [DataMember]
        public ModifierPrintOption ModifierOption { get; set; }

        [DataMember]
        public bool IsDonotPrintQuantityforModifiers { get; set; }
    }
}
