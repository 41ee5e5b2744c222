using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class AdvanceFilterQuery
    {
        public int FilterId { get; set; }

        public int Conjunction { get; set; }

        public int FieldId { get; set; }

        public string FieldName { get; set; }

        public string Name { get; set; }

        public int Operator { get; set; }

        public int CompareWith { get; set; }

        public string CompareValue { get; set; }

        public string CompareText { get; set; }

        public int iValue { get; set; }

        public MasterDataType iValueType { get; set; }

        public RowGroupingData TreeData { get; set; }
    }
}
