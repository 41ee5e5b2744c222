/*
 * Holds a tree's id and name, five yes/no settings, and CopyFromTreeId, which is the id of another
 * tree. All are plain serializable properties that default to 0 and false.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A tree of an exported master type and its settings.
    /// </summary>
    [Serializable, DataContract]
    public class MDIETreeFieldNameValue
    {
        [DataMember]
        public int TreeId { get; set; }

        [DataMember]
        public string TreeName { get; set; }

        [DataMember]
        public bool bIsAuto { get; set; }

        [DataMember]
        public bool bSort { get; set; }

        [DataMember]
        public bool bAlwaysAtZeroLevel { get; set; }

        [DataMember]
        public bool bAutoGroup { get; set; }

        [DataMember]
        public bool bIncludeGroups { get; set; }

        [DataMember]
        public int CopyFromTreeId { get; set; }
    }
}
