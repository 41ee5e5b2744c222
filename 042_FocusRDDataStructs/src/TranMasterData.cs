using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A field a report can show or filter on, under the master it belongs to (MasterId 0,
    /// "Transaction": the voucher's own fields): its field id and caption, the master type it
    /// links to and its data type (a MasterDataType as int).
    /// </summary>
    [Serializable, DataContract]
    public class TranMasterData
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public string MasterName { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public int LinkId { get; set; }

        [DataMember]
        public int TypeId { get; set; }
    }
}
