using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A user's ribbon layout for one form: its groups, each holding its buttons.
    /// </summary>
    [Serializable, DataContract]
    public class RibbonStructure
    {
        [DataMember]
        public string FormName { get; set; }

        [DataMember]
        public RibbonGroup[] RibbonGroup { get; set; }
    }
}
