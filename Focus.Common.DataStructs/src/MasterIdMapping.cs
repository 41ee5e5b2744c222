using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// One imported master: its id where it was exported (old) and its id here (new).
    /// </summary>
    [Serializable, DataContract]
    public class MasterIdMapping
    {
        [DataMember]
        public int OldMasterId { get; set; }
        [DataMember]
        public int NewMasterId { get; set; }
    }
}
