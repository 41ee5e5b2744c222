using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// A number setting of a preference category (cCore_PreferenceVal).
    /// </summary>
    [Serializable, DataContract]
    public class PrefFldVal
    {
        [DataMember]
        public int FieldId { get; set; }
        [DataMember]
        public int Value { get; set; }
    }
}
