using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class RowGroupingData
    {
        public int FieldId { get; set; }

        public int ParentId { get; set; }

        public int SubParentId { get; set; }

        public string DisplayValue { get; set; }

        public bool IsAscending { get; set; }
    }
}
