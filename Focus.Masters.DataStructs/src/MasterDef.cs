/*
 * Describes a master to be created as a flat data contract: its id, names, caption, alias and
 * module, plus four behaviour flags that are all false unless set.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A new master's definition (IMasterCustomization.SaveMaster).
    /// </summary>
    [Serializable, DataContract]
    public class MasterDef
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public string MasterName { get; set; }

        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string Alias { get; set; }

        [DataMember]
        public string Module { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public bool AllowDuplicateNames { get; set; }

        [DataMember]
        public bool AllowRivisions { get; set; }

        /// <summary>
        /// SearchBy is a bool, not a field choice, and false is its default.
        /// </summary>
        [DataMember]
        public bool SearchBy { get; set; }
    }
}
