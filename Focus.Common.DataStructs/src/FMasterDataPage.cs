using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// One page of masters and whether it is the last.
    /// </summary>
    [Serializable, DataContract]
    public class FMasterDataPage
    {
        [DataMember]
        public FMasterData[] FMasterData { get; set; }

        [DataMember]
        public bool IsEndOfRecord { get; set; }
    }
}
