using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A long id with its display name and a free tag that travels with it.
    /// </summary>
    [Serializable, DataContract]
    public class LongIdNamePair
    {
        public LongIdNamePair()
        {
        }

        public LongIdNamePair(long iD, string name)
        {
            ID = iD;
            Name = name;
        }

        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public object Tag { get; set; }
    }
}
