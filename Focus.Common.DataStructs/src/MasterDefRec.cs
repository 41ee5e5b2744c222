using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A master type's definition as the Pronghorn cache returns it.
    /// </summary>
    [Serializable, DataContract]
    public class MasterDefRec
    {
        /// <summary>
        /// The master's main table (m&lt;Module&gt;_&lt;MasterName&gt;).
        /// </summary>
        [DataMember]
        public string Table { get; set; }

        /// <summary>
        /// Whether the master is searched by its search fields (the quick create's search type).
        /// </summary>
        [DataMember]
        public bool SearchBy { get; set; }
    }
}
