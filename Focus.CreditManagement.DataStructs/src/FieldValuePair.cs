using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A field offered to a template, by its column name.
    /// </summary>
    [Serializable, DataContract]
    public class FieldValuePair
    {
        [DataMember]
        public string FieldName { get; set; }
    }
}
