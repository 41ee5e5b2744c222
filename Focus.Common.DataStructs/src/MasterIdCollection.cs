using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The ids that the masters of one type got on import: each exported (old) id with the id the
    /// record has here (new).
    /// </summary>
    [Serializable, DataContract]
    public class MasterIdCollection
    {
        public MasterIdCollection()
        {
            MasterIDs = new List<MasterIdMapping>();
        }
        [DataMember]
        public int MasterTypeId { get; set; }
        [DataMember]
        public List<MasterIdMapping> MasterIDs { get; set; }
    }
}
