using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// What the hierarchy of masters is asked for: master type, the master ids (comma-separated), tree, the user, and whether for a (customer) report.
    /// </summary>
    [Serializable, DataContract]
    public class MasterHierarchy
    {
        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public string MasterIds { get; set; }

        [DataMember]
        public int TreeId { get; set; }

        [DataMember]
        public int iUserId { get; set; }

        [DataMember]
        public bool IsReport { get; set; }

        [DataMember]
        public bool IsCustomerReport { get; set; }
    }
}
