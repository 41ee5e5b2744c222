/*
 * Names one master entry by type id, name and code; RecentItem carries arrays of these.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class Item
    {

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }
    }
}
