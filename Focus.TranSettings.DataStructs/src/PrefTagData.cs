/*
 * Three independent bool flags in one data contract; each reads back false when it is absent from
 * incoming data.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class PrefTagData
    {

        [DataMember]
        public bool FATag { get; set; }

        [DataMember]
        public bool InvTag { get; set; }

        [DataMember]
        public bool IsImportedData { get; set; }
    }
}
