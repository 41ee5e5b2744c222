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
        public int VoucherType { get; set; }
        public int MasterType { get; set; }
        public string MasterName { get; set; }
    }
}
