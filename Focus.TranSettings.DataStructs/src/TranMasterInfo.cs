using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// What a voucher field is, kept in the Tag of its IdNamePair in the field lists: a body
    /// (row) or header field, its data type (a MasterDataType as int), the master type it links
    /// to (0 none) and the filter on that master.
    /// </summary>
    [Serializable, DataContract]
    public class TranMasterInfo
    {
        [DataMember]
        public bool IsBodyField { get; set; }

        [DataMember]
        public int DataType { get; set; }

        [DataMember]
        public int MasterType { get; set; }

        [DataMember]
        public string Filter { get; set; }
    }
}
