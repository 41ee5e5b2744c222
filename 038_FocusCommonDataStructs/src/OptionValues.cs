using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class OptionValues
    {
        public OptionControlType optType { get; set; }

        public string TableView { get; set; }

        public string PrimaryFieldName { get; set; }

        public string DisplayFieldName { get; set; }

        public string MasterName { get; set; }

        public string MasterViewName { get; set; }

        public string SearchOn { get; set; }

        public int Limit { get; set; }

        public OptionFlds[] OptFields { get; set; }
    }
}
