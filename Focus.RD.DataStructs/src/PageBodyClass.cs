using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The settings of a layout's body grid: the external module (dll, class, function) that
    /// supplies extra data, the fields the rows are ordered by, the group-by and club-by options,
    /// and whether the items under an item set are hidden.
    /// </summary>
    [Serializable, DataContract]
    public class PageBodyClass
    {
        [DataMember]
        public string ExternalModuleNamespace { get; set; }

        [DataMember]
        public string ExternalModuleClass { get; set; }

        [DataMember]
        public string ExternalModuleFunction { get; set; }

        [DataMember]
        public IdNamePair[] OrderBy { get; set; }

        [DataMember]
        public GroupByOption GroupByOption { get; set; }

        [DataMember]
        public ClubByOption ClubByOption { get; set; }

        [DataMember]
        public bool IsHideItemUnderItemSet { get; set; }
    }
}
