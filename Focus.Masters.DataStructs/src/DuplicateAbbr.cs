using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A voucher type of an older company whose abbreviation another voucher type of the same
    /// company also has (the migration's duplicate check).
    /// </summary>
    [Serializable, DataContract]
    public class DuplicateAbbr
    {
        [DataMember]
        public string CompanyCode { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Abbr { get; set; }
    }
}
