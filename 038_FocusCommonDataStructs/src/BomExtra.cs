using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class BomExtra
    {
        public string FieldName { get; set; }

        public bool IsHeader { get; set; }

        public int CotrolType { get; set; }

        public int DataType { get; set; }

        public string Values { get; set; }
    }
}
