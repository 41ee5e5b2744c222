using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class OptionValues
    {
        [DataMember]
        public OptionControlType optType { get; set; }

        [DataMember]
        public string TableView { get; set; }

        [DataMember]
        public string PrimaryFieldName { get; set; }

        [DataMember]
        public string DisplayFieldName { get; set; }

        [DataMember]
        public string MasterName { get; set; }

        [DataMember]
        public string MasterViewName { get; set; }

        [DataMember]
        public string SearchOn { get; set; }

        [DataMember]
        public int Limit { get; set; }

        [DataMember]
        public OptionFlds[] OptFields { get; set; }
    }
}
