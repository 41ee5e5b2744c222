using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The outcome of a masters call: the error text (empty when it went through), a value the call hands back (an id list, a query, a message), the saved flag, an id and data rows.
    /// </summary>
    [Serializable, DataContract]
    public class ReturnMessege
    {
        [DataMember]
        public string ErrorMessege { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public bool Saved { get; set; }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public object Data { get; set; }

        [DataMember]
        public MasterIdCollection[] MasterIdCollection { get; set; }
    }
}
