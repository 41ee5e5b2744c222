using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A field of a transaction or of a master as the field trees list it: the master (0 for the
    /// transaction's own fields) and its name, the field id and caption, the master type a master
    /// field links to and the field's data type.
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
