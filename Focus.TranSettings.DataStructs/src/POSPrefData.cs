/*
 * Tags one value with a category id and a field id. Value is typed object, so the serializer must
 * know its runtime type.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class POSPrefData
    {

        [DataMember]
        public bool IsText { get; set; }

        [DataMember]
        public int CategoryId { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public object Value { get; set; }
    }
}
