using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The values of a master table's rows, one object array a row in the order of the table's fields.
    /// </summary>
    [Serializable, DataContract]
    public class MasterFormData
    {
        [DataMember]
        public object[][] ObjData { get; set; }
    }
}
