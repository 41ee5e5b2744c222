using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The extra tabs of a master's window (the company window keeps one, unused): each tab with
    /// its table's id as Tag, and the extra fields of those tables (Fields.TableId), as the master
    /// import carries them.
    /// </summary>
    [Serializable, DataContract]
    public class OtherMasterTabs
    {
        [DataMember]
        public IdNameTag[] Tabs { get; set; }
        [DataMember]
        public Fields[] OtherExtraFields { get; set; }
    }
}
