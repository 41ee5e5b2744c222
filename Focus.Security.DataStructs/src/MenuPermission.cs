using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// The actions (ids in ActionData) allowed on one menu.
    /// </summary>
    [Serializable, DataContract]
    public class MenuPermission
    {
        [DataMember]
        public int MenuId { get; set; }

        [DataMember]
        public IdNamePair[] ActionData { get; set; }
    }
}
