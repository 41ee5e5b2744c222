using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The outcome of a master save: the new or saved master id, whether a unique constraint already holds the values (and on which field), the message of the codes numbered on save.
    /// </summary>
    [Serializable, DataContract]
    public class UniqueConstraintsReturnMessege
    {
        [DataMember]
        public string ErrorMessege { get; set; }

        [DataMember]
        public bool Exist { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string IncrementalMessege { get; set; }

        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public bool Save { get; set; }
    }
}
