/*
 * An abstract data-contract base that gives derived records creator and modifier ids, creation and
 * modification stamps, location, source id, sync receipt stamp and editing location.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion

    [Serializable]
    [DataContract]
    public abstract class SyncBase
    {
        #region Properties
        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        /// <summary>
        /// The date members are long values, not DateTime, so this class does no conversion; the
        /// code that fills them decides their unit.
        /// </summary>
        [DataMember]
        public long CreatedDate { get; set; }
        
        [DataMember]
        public long ModifiedDate { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public bool EditedFrom { get; set; }
        
        [DataMember]
        public long SourceId { get; set; }
        
        [DataMember]
        public long SyncReceivedDate { get; set; }

        [DataMember]
        public int EditingLocation { get; set; }
        #endregion
    }
}
