using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The link a voucher field stands for; carried in the field's Tag.
    /// </summary>
    [Serializable, DataContract]
    public class LinkDefinition
    {
        [DataMember]
        public int LinkId { get; set; }
    }
}
