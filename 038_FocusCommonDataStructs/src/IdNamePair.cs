using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// An id with its display name and a free tag (a list of ids, a field value, a row) that
    /// travels with it.
    /// </summary>
    [Serializable, DataContract]
    public class IdNamePair
    {
        public IdNamePair()
        {
        }

        public IdNamePair(int iId, object objTag)
        {
            ID = iId;
            Tag = objTag;
        }

        public IdNamePair(int iId, string strName, object objTag)
        {
            ID = iId;
            Name = strName;
            Tag = objTag;
        }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public object Tag { get; set; }
    }
}
