using System;
using System.Runtime.Serialization;

namespace Focus.DataManagement.DataStructs
{
    /// <summary>
    /// One stored document of a record (the bytes of one field of one row) and, once moved to the
    /// file store, the id it got there.
    /// </summary>
    [Serializable, DataContract]
    public class MasterDocumentData
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public string MasterIdColName { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public byte[] imageData { get; set; }

        [DataMember]
        public string UniqueId { get; set; }
    }
}
