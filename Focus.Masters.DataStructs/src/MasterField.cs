using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The value of a master-link field sent through the master API: the picked master (its id,
    /// which the save stores; its name as the caller knows it).
    /// </summary>
    [Serializable, DataContract]
    public class MasterField
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
