using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class FormulaVariables
    {
        public string FieldName { get; set; }

        public string FieldAbbr { get; set; }

        public int FieldOrder { get; set; }

        public int Category { get; set; }

        public bool Body { get; set; }

        public FieldType IFieldType { get; set; }
    }
}
