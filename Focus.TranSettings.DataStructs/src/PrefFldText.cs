using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// A text setting of a preference category (cCore_PreferenceText).
    /// </summary>
    [Serializable, DataContract]
    public class PrefFldText
    {
        [DataMember]
        public int FieldId { get; set; }
        [DataMember]
        public string Text { get; set; }
    }
}
