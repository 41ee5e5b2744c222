using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An other-master type in a masters customization export: its id (the old id is kept while the import renumbers it) and its tabs and extra fields.
    /// </summary>
    [Serializable, DataContract]
    public class OtherMaster
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int OldID { get; set; }

        [DataMember]
        public OtherMasterTabs OtherMasterTab { get; set; }
    }
}
