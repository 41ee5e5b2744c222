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

        [DataMember]
        public string DisplayFields { get; set; }

        [DataMember]
        public string MandatoryFields { get; set; }

        [DataMember]
        public string FilterCondition { get; set; }

        [DataMember]
        public string ExtraFilter { get; set; }

        /// <summary>
        /// True when MasterName holds a view or table name; false when it holds the master type id.
        /// </summary>
        [DataMember]
        public bool IsMasterName { get; set; }

        /// <summary>
        /// The tag (inventory or FA tag, product of a unit list) the list is narrowed to; 0 or less: none.
        /// </summary>
        [DataMember]
        public int Param { get; set; }

        [DataMember]
        public int UserIdId { get; set; }

        [DataMember]
        public int GroupId { get; set; }

        [DataMember]
        public int[] Groups { get; set; }

        [DataMember]
        public GroupType IncludeGroups { get; set; }

        [DataMember]
        public bool ShowInactive { get; set; }

        [DataMember]
        public bool ShowAll { get; set; }

        [DataMember]
        public bool IsDistinct { get; set; }

        /// <summary>
        /// Account types allowed, one bit per account type.
        /// </summary>
        [DataMember]
        public long AccTypes { get; set; }

        [DataMember]
        public bool CheckClosing { get; set; }

        [DataMember]
        public bool LoadBalance { get; set; }

        /// <summary>
        /// The date the balances are taken at; 0 or less: all dates.
        /// </summary>
        [DataMember]
        public int Date { get; set; }

        [DataMember]
        public string DateFormat { get; set; }
    }
}
