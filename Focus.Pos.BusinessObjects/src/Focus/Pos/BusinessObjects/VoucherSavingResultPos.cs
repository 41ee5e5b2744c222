/*
 * Wraps an overall ResultInfoPos with a list of PostingResultPos entries. arrData is null until
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class VoucherSavingResultPos
    {
        [DataMember]
        public ResultInfoPos Result { get; set; }
        [DataMember]
        public List<PostingResultPos> arrData { get; set; }

    }
}
