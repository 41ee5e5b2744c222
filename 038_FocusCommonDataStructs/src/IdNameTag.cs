using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class IdNameTag
    {
        public IdNameTag()
        {
        }

        public IdNameTag(int iD, string name, object tag)
        {
            ID = iD;
            Name = name;
            Tag = tag;
        }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public object Tag { get; set; }
    }
}
