/*
 * Carries five int values together as one data contract. Any member missing from incoming data
 * deserializes as 0, which a reader cannot tell apart from an explicit 0.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class LayoutFromMasterInput
    {

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public int PickLayoutFrom { get; set; }

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public int MasterValue { get; set; }

        [DataMember]
        public int DefaultLayoutId { get; set; }
    }
}
