using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field of a table the API save writes (cCore_MasterFields with its cCore_Fields data type);
    /// a date field that sends alerts carries its alert settings and, once saved, its value.
    /// </summary>
    [Serializable, DataContract]
    public class MAPIField
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string FieldCaption { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public int DataTypeId { get; set; }

        [DataMember]
        public bool SendDateAlert { get; set; }

        [DataMember]
        public int NoOfDays { get; set; }

        [DataMember]
        public int UserOrRoleId { get; set; }

        [DataMember]
        public short UserOrRoleSelectionFlag { get; set; }

        [DataMember]
        public object Value { get; set; }
    }
}
