using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An entity the AI assistant is taught (cCore_Entities): a master or voucher type and the
    /// fields whose values it learns.
    /// </summary>
    [Serializable, DataContract]
    public class AISetUpEntity
    {
        [DataMember]
        public int AIEntityId { get; set; }
        [DataMember]
        public int Type { get; set; }
        [DataMember]
        public int TypeId { get; set; }
        [DataMember]
        public string EntityName { get; set; }
        [DataMember]
        public bool IsUploadEntity { get; set; }
        [DataMember]
        public bool IsUploadOnline { get; set; }
        [DataMember]
        public List<AISetUpEntityDetails> AIEntityDetails { get; set; }
    }
}
