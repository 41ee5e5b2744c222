using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A master type (ID, Name) with the comma-separated master ids a role may use (Tag), or may not use when Exclude is set.
    /// </summary>
    [Serializable, DataContract]
    public class MasterRights : IdNamePair
    {
        public MasterRights()
        {
        }

        public MasterRights(int iId, string strName, string strMasterIds)
        {
            ID = iId;
            Name = strName;
            Tag = strMasterIds;
        }

        public MasterRights(int iId, string strName, string strMasterIds, bool bExclude)
            : this(iId, strName, strMasterIds)
        {
            Exclude = bExclude;
        }

        /// <summary>
        /// The ids in Tag are the masters the role may not use (NOT IN), not the ones it may use.
        /// </summary>
        [DataMember]
        public bool Exclude { get; set; }
    }
}
