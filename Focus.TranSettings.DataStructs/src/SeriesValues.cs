using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// What a voucher's numbering series depends on: the voucher date and the tag values of the
    /// header fields the series is kept by (an entry with ID 0 carries a fixed stem in Name).
    /// </summary>
    [Serializable, DataContract]
    public class SeriesValues
    {
        [DataMember]
        public Date VoucherDate { get; set; }

        [DataMember]
        public IdNamePair[] TagValues { get; set; }
    }
}
