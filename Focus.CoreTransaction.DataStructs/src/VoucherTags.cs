using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.DataStructs
{
    //This class is created for tags using in voucher transactions
    [Serializable]
    [DataContract]
    public class VoucherTags
    {
        [DataMember]
        public int VoucherType { get; set; }
        [DataMember]
        public int MasterType { get; set; }
        [DataMember]
        public string MasterName { get; set; }
    }
}
