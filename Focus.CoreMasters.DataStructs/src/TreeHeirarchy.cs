/*
 * Pairs a master id with its code as a serializable object.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    public class TreeHeirarchy 
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public string Code { get; set; }
    }
}
