/*
 * Describes what to print: a list of body ids, an iKOTId and an int print type. PostingResultPos
 * holds one for the order and one for the bill.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class PrintDataPos
    {
        [DataMember]
        public List<int> arrBodyIds { get; set; }
        [DataMember]
        public int iKOTId { get; set; }
        [DataMember]
        public int iPrintType { get; set; }
    }
}
