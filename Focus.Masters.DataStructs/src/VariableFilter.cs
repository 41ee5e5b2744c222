/*
 * Gathers filter values as ints: an account, a product, a master id, FATag and InvTag, and a
 * Startdate to EndDate range whose date encoding this class does not fix.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class VariableFilter
    {
        [DataMember]
        public int Account { get; set; }

        [DataMember]
        public int EndDate { get; set; }

        [DataMember]
        public int FATag { get; set; }

        [DataMember]
        public int InvTag { get; set; }

        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public int Product { get; set; }

        [DataMember]
        public int Startdate { get; set; }
    }
}
