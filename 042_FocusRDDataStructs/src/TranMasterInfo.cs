using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// What a voucher field in a field list (the Tag of its IdNamePair) is: its data type and,
    /// for a master field, the master type it links to.
    /// </summary>
    [Serializable, DataContract]
    public class TranMasterInfo
    {
        [DataMember]
        public int DataType { get; set; }

        [DataMember]
        public int MasterType { get; set; }
    }
}
