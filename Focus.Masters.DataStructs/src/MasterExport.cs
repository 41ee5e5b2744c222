/*
 * Three bool switches, each false unless set, choose what is exported for the master type given by
 * MasterTypeID, all as a serializable data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Which parts of a master to export.
    /// </summary>
    [Serializable, DataContract]
    public class MasterExport
    {
        [DataMember]
        public bool IsAutherization { get; set; }

        [DataMember]
        public bool IsMasterSetting { get; set; }

        [DataMember]
        public bool IsViews { get; set; }

        [DataMember]
        public int MasterTypeID { get; set; }
    }
}
