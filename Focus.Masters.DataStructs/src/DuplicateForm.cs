using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A table of a form copied by the form duplication: its name, whether it is the form's main
    /// table, and the form it belongs to.
    /// </summary>
    [Serializable, DataContract]
    public class DuplicateForm
    {
        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public bool IsMainTable { get; set; }

        [DataMember]
        public int FormTypeId { get; set; }
    }
}
