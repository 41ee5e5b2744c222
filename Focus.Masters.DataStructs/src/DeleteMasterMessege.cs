using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The outcome of a masters delete: whether deleted, the error number and text, the masters a link keeps from being deleted, and the masters the delete went through.
    /// </summary>
    [Serializable, DataContract]
    public class DeleteMasterMessege
    {
        [DataMember]
        public bool Deleted { get; set; }

        [DataMember]
        public int ErrorNo { get; set; }

        [DataMember]
        public string ErrorMessege { get; set; }

        [DataMember]
        public List<IdNamePair> RestrictedMasterIds { get; set; }

        [DataMember]
        public DeleteMasterDtls[] DeleteMasterDtls { get; set; }
    }
}
