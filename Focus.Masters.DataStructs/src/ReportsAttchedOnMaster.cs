using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The reports a user attached to a master.
    /// </summary>
    [Serializable, DataContract]
    public class ReportsAttchedOnMaster
    {
        [DataMember]
        public int[] ReportsIds { get; set; }

        [DataMember]
        public int UserId { get; set; }
    }
}
