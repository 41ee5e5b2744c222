using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// FileMapping is -1 so that SyncMapping keeps the default value of 0.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum MappingTypes
    {
        [DataMember]
        FileMapping=-1,
        [DataMember]
        SyncMapping=0,
        [DataMember]
        Mapping=1
    }
}
