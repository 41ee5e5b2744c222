using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A column an info panel shows.
    /// </summary>
    [Serializable, DataContract]
    public class InfoPanelFields
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public byte Sequence { get; set; }
    }
}
