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

        public IdNamePair(int iD, string name)
        {
            ID = iD;
            Name = name;
        }

        public IdNamePair(int iD, object tag)
        {
            ID = iD;
            Tag = tag;
        }

        public IdNamePair(int iD, string name, object tag)
        {
            ID = iD;
            Name = name;
            Tag = tag;
        }

        /// <summary>
        /// A pair with a further text (ExtraInfo): the settings cache's masters give their name,
        /// caption (tag) and module this way.
        /// </summary>
        public IdNamePair(int iD, string name, object tag, string extraInfo)
        {
            ID = iD;
            Name = name;
            Tag = tag;
            ExtraInfo = extraInfo;
        }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public object Tag { get; set; }

        /// <summary>
        /// A further text the pair carries (a display text, an example value, …).
        /// </summary>
        [DataMember]
        public string ExtraInfo { get; set; }

        /// <summary>
        /// The kind of master a pair of the masters list stands for (the FA tag, the inventory
        /// tag, …): the voucher entry finds the tags' names by it.
        /// </summary>
        [DataMember]
        public DataType DataType { get; set; }
    }
}
