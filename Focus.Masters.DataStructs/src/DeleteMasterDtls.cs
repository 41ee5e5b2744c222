using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master or scheme that still uses a master being deleted.
    /// </summary>
    [Serializable, DataContract]
    public class DeleteMasterDtls
    {
        /// <summary>The type of the master that uses it (0 for a scheme).</summary>
        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public int MasterId { get; set; }

        /// <summary>The using master's table, or the scheme table.</summary>
        [DataMember]
        public string MasterName { get; set; }
    }
}
