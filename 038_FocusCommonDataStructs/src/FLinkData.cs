using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class FLinkData
    {
        public int Level { get; set; }

        public string BaseVoucherName { get; set; }

        public int BaseVoucherType { get; set; }

        public string BaseVoucherNo { get; set; }

        public int ParentVoucherType { get; set; }
    }
}
