using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class MasterAPI
    {

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public AccountType AccountType { get; set; }
    }
}
