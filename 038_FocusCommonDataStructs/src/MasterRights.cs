using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A master type (ID, Name) with the comma-separated master ids a role may use (Tag).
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
    }
}
