using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// What a masters export takes: the master types with their last sent ids (sync status), the location sent to and from, whether the export starts from the masters window.
    /// </summary>
    [Serializable, DataContract]
    public class MDIERetrieve
    {
        [DataMember]
        public SyncStatus[] SyncStatus { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public int SourceLocationId { get; set; }

        [DataMember]
        public bool IsExportFromMaster { get; set; }
    }
}
