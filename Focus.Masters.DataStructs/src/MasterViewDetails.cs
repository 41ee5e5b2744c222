using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A view of a master (cCore_MasterViews-like): its caption and the master it shows.
    /// </summary>
    [Serializable, DataContract]
    public class MasterViewDetails
    {
        [DataMember]
        public int ViewId { get; set; }

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public int OldMasterTypeId { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public string Caption { get; set; }
    }
}
