using Focus.Common.DataStructs;
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWDocument
    {

        [DataMember]
        public VWVoucherMasters[] VoucherMasters { get; set; }

        [DataMember]
        public IdNamePair[] AccountDepandencyMaster { get; set; }

        [DataMember]
        public IdNamePair[] ProductDepandencyMaster { get; set; }
    }
}
