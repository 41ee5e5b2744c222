/*
 * Describes one tab: its names, caption and alias, two flags, its per-language details, a linked
 * master id, an int TabType, and its Tables, which in turn nest their Fields.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A tab of a master and its tables.
    /// </summary>
    [Serializable, DataContract]
    public class Tabs
    {
        [DataMember]
        public string Alias { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public bool IsPropagateData { get; set; }

        [DataMember]
        public LanguageDtls[] LanguageDtls { get; set; }

        [DataMember]
        public int LinkMasterId { get; set; }

        [DataMember]
        public string TabCaption { get; set; }

        [DataMember]
        public int TabId { get; set; }

        [DataMember]
        public string TabName { get; set; }

        [DataMember]
        public int TabType { get; set; }

        [DataMember]
        public Tables[] Tables { get; set; }
    

        /// <summary>
        /// OldTabId sits beside TabId, matching the Old ids kept on rule conditions and formatting.
        /// </summary>
        [DataMember]
        public int OldTabId { get; set; }
    }
}
