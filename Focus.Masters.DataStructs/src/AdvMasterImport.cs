using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field of the advanced master import mapping: master type, tab, whether a body field, field id and mapped name.
    /// </summary>
    [Serializable, DataContract]
    public class AdvMasterImport
    {
        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public int TabId { get; set; }

        [DataMember]
        public bool IsBody { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldName { get; set; }
    }
}
