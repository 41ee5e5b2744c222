using System;
using System.Collections.Generic;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class FilterBody
    {
        public int FilterId { get; set; }

        public int FilterBodyId { get; set; }

        public int ControlType { get; set; }

        public string FieldName { get; set; }

        public string TableOrViewName { get; set; }

        public string DisplayColumn { get; set; }

        public string PrimaryColumn { get; set; }

        public string Value { get; set; }

        public bool IsDefault { get; set; }

        public List<FilterItem> ListItems { get; set; }
    }
}
