/*
 * Like VBodyScreenPos, pairs an int column map with a decimal input, and adds an int account id.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class VFooterPos
    {
        [DataMember]
        public int iColMap { get; set; }
        [DataMember]
        public decimal dInput { get; set; }
        [DataMember]
        public int iAccount { get; set; }
    }
}
