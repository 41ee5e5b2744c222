using System;
using System.Runtime.Serialization;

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
    }
}
