using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// What a master screen asks for: the master type, the user and languages, and the first list page.
    /// </summary>
    [Serializable, DataContract]
    public class MasterRetrieval
    {
        [DataMember]
        public int MasterTypeId { get; set; }
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public int LanguageId { get; set; }
        [DataMember]
        public int AltLanguageId { get; set; }
        [DataMember]
        public GetListData ListData { get; set; }
    }
}
