/*
 * Wraps one untyped parameter object in a serializable data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class Input
    {
        [DataMember]
        public object Params { get; set; }
    }
}
