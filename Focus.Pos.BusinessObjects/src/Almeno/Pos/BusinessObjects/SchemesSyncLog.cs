/*
 * Two plain serializable data contracts made of auto-properties. SchemesSyncLog describes one
 * entry by location, scheme and screen, with a selection flag. SchemesSyncLogHeader pairs a name
 * with a list of SchemesSyncLogBody entries.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Focus.Pos.BusinessObjects
{
    [System.Serializable]
    [DataContract]
    public class SchemesSyncLog
    {
        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public string LocationName { get; set; }

        /// <summary>
        /// Kept as a string, so no date parsing or format check happens here.
        /// </summary>
        [DataMember]
        public string RejectedDateTime { get; set; }

        [DataMember]
        public string SchemeName { get; set; }

        [DataMember]
        public string ScreenName { get; set; }

        [DataMember]
        public bool IsSelected { get; set; }
    }

    [System.Serializable]
    [DataContract]
    public class SchemesSyncLogHeader
    {
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Not initialized, so it is null until assigned.
        /// </summary>
        [DataMember]
        public List<SchemesSyncLogBody> SyncLogBodyList { get; set; }
    }
}
