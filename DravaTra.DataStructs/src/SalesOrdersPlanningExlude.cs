/*
 * Defines a serializable exclusion entry of three Int32 values, an id, an exclusion option type
 * and a voucher type; PlanningWriteOffOptions holds an array of them.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class SalesOrdersPlanningExlude
    {
        [DataMember]
        public Int32 id { get; set; }

        [DataMember]
        public Int32 iExlusionOptionType { get; set; }

        [DataMember]
        public Int32 iVoucherType { get; set; }
    }
}
