/*
 * Pairs an int column map id with a decimal input value, used as the extras on a VBodyPos line.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class VBodyScreenPos
    {
        [DataMember]
        public int iColMap { get; set; }
        [DataMember]
        public decimal dInput { get; set; }
    }

}
