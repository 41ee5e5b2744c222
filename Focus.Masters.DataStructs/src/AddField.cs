using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field to add to a master (the table/tab it goes under and its details).
    /// </summary>
    [Serializable, DataContract]
    public class AddField
    {
        [DataMember]
        public Fields FieldsDetails { get; set; }

        [DataMember]
        public string MasterName { get; set; }

        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public string TabCaption { get; set; }

        [DataMember]
        public int TabId { get; set; }

        [DataMember]
        public int TableId { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public bool TableType { get; set; }

        [DataMember]
        public int ViewId { get; set; }
    }
}
