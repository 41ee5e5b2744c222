/*
 * Pairs sGUId with sPassword as two strings in a serializable contract; both are null until set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class UIdPasswords
    {
        [DataMember]
        public string sGUId { get; set; }

        [DataMember]
        public string sPassword { get; set; }
    }
}
