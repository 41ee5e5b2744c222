using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A body grid's grouping: the fields the rows are grouped by, whether each group prints a
    /// heading row and a subtotal row.
    /// </summary>
    [Serializable, DataContract]
    public class GroupByOption
    {
        [DataMember]
        public IdNamePair[] GroupBy { get; set; }

        [DataMember]
        public bool IsPrintGroupHeading { get; set; }

        [DataMember]
        public bool IsPrintSubTotal { get; set; }
    }
}
