/*
 * Pairs an int FilterId with a FilterName as a serializable record.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class FilterHeaderStruct
    {
        [DataMember]
        public int FilterId { get; set; }

        [DataMember]
        public string FilterName { get; set; }
    }
}
