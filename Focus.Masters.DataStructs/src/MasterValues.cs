using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Field values of masters: the field names, then one row of values a master.
    /// </summary>
    [Serializable, DataContract]
    public class MasterValues
    {
        [DataMember]
        public int MasterTypeId { get; set; }
        [DataMember]
        public string[] FieldNames { get; set; }
        [DataMember]
        public object[][] Values { get; set; }
        [DataMember]
        public string ErrorMessege { get; set; }
    }
}
