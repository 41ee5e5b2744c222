using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class FilterQuery
    {
        public int FilterId { get; set; }

        public string Conjunction { get; set; }

        public string FieldName { get; set; }

        public string Operator { get; set; }

        public string CompareWith { get; set; }

        public string CompareValue { get; set; }

        public string CompareText { get; set; }
    }
}
