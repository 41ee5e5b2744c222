using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The header values of a master or form saved through the API: one row of field names and values.
    /// </summary>
    [Serializable, DataContract]
    public class MAPIHeaderData
    {
        [DataMember]
        public MAPIDataRow MAPIDataRow { get; set; }
    }
}
