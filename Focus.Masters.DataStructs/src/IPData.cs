using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The rows of an info panel for one record.
    /// </summary>
    [Serializable, DataContract]
    public class IPData
    {
        [DataMember]
        public object[][] Data { get; set; }

        [DataMember]
        public int PanelId { get; set; }

        [DataMember]
        public int RecordId { get; set; }
    }
}
