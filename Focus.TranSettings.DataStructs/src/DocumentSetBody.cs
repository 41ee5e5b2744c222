using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// One entry of a document set: the layout to print, on which printer, and the filter (and
    /// its text) that decides whether the voucher's rows print with it.
    /// </summary>
    [Serializable, DataContract]
    public class DocumentSetBody
    {
        [DataMember]
        public AdvanceFilterQuery[] AdvanceFilter { get; set; }

        [DataMember]
        public string FilterString { get; set; }

        [DataMember]
        public int LayoutId { get; set; }

        [DataMember]
        public string Printer { get; set; }
    }
}
