/*
 * An id and a name with a bool kind flag and an array of Item. Items is null, not empty, when
 * absent.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class RecentItem
    {

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool IsMasters { get; set; }

        [DataMember]
        public Item[] Items { get; set; }
    }
}
