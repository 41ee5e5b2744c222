/*
 * Pairs an integer ID with a value of any type. The two-argument constructor sets both; the
 * parameterless one leaves ID at 0 and Value null.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class IdValuePair
    {
        public IdValuePair()
        {
        }

        public IdValuePair(int iD, object value)
        {
            ID = iD;
            Value = value;
        }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public object Value { get; set; }
    }
}
