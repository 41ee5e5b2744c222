/*
 * Pairs an array of FormsExMapping details, null until set, with the int iType and iTypeId it
 * belongs to.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class Triggers
    {
        [DataMember]
        public FormsExMapping[] MappingDetails { get; set; }

        [DataMember]
        public int iType { get; set; }

        [DataMember]
        public int iTypeId { get; set; }
    }
}
