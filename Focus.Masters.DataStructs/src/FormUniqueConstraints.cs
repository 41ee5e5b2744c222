using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A form's unique constraint with the values a record being saved carries in its fields.
    /// </summary>
    [Serializable, DataContract]
    public class FormUniqueConstraints
    {
        [DataMember]
        public int ConstraintId { get; set; }

        [DataMember]
        public string ConstraintName { get; set; }

        [DataMember]
        public ConstraintFields[] ConstraintFields { get; set; }
    }
}
