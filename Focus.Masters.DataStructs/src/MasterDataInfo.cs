using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master record to save: its tree position and type, the rows of each of its tables, the groups and trees it goes into, its attributes and revision.
    /// </summary>
    [Serializable, DataContract]
    public class MasterDataInfo
    {
        [DataMember]
        public MasterTreeInfo MasterTreeInfo { get; set; }

        [DataMember]
        public MasterTableData[] MasterData { get; set; }

        [DataMember]
        public UniqueConstraints[] UniqueConstraints { get; set; }

        [DataMember]
        public bool bGroup { get; set; }

        [DataMember]
        public bool CreateNewRevision { get; set; }

        [DataMember]
        public int RevisionDate { get; set; }

        [DataMember]
        public AddGroup AddGroup { get; set; }

        [DataMember]
        public ProdAttributeDtls[] ProdAttributes { get; set; }

        [DataMember]
        public bool CreateDiffAssetsForEachQty { get; set; }

        [DataMember]
        public int iNoOfAssets { get; set; }

        [DataMember]
        public bool InsertAt { get; set; }

        [DataMember]
        public int[] TreeIds { get; set; }

        [DataMember]
        public int DestinationRowSequenceId { get; set; }

        [DataMember]
        public int LocationId { get; set; }
    }
}
