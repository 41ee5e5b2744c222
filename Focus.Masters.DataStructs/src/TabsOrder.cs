using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A tab's place in its master.
    /// </summary>
    [Serializable, DataContract]
    public class TabsOrder
    {
        [DataMember]
        public int Sequence { get; set; }

        [DataMember]
        public int TabId { get; set; }
    }
}
