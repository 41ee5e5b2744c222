/*
 * Holds one summary line: an id, a name, a decimal value with the number of decimals to show, a
 * free-form Tag object and an Effect byte.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class SummaryInfoData
    {
        public SummaryInfoData()
        {
        }

        /// <summary>
        /// Sets every member except Effect, which stays 0 until it is assigned.
        /// </summary>
        public SummaryInfoData(int iD, string name, decimal value, int noDecimals, object tag)
        {
            ID = iD;
            Name = name;
            Value = value;
            NoDecimals = noDecimals;
            Tag = tag;
        }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public decimal Value { get; set; }

        [DataMember]
        public int NoDecimals { get; set; }

        [DataMember]
        public object Tag { get; set; }

        [DataMember]
        public byte Effect { get; set; }
    }
}
