using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// One group of a ribbon: its place, its grid size and its buttons.
    /// </summary>
    [Serializable, DataContract]
    public class RibbonGroup
    {
        [DataMember]
        public int GroupID { get; set; }

        [DataMember]
        public int Sequence { get; set; }

        [DataMember]
        public int NoOfRow { get; set; }

        [DataMember]
        public int NoOfColumn { get; set; }

        [DataMember]
        public bool Customizabale { get; set; }

        [DataMember]
        public RibbonFormButtons[] RibbonFormButtons { get; set; }
    }
}
