/*
 * Records one settings change as five ints. ModifiedDate and ModifiedTime are plain ints, and
 * nothing here turns them into a DateTime.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class SettingAuditLog
    {

        [DataMember]
        public int SessionId { get; set; }

        [DataMember]
        public int ActionType { get; set; }

        [DataMember]
        public int ModifiedDate { get; set; }

        [DataMember]
        public int ModifiedTime { get; set; }

        [DataMember]
        public int VoucherType { get; set; }
    }
}
