using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A body grid's clubbing: the fields whose equal rows are clubbed into one, and whether rows
    /// of different rates stay apart.
    /// </summary>
    [Serializable, DataContract]
    public class ClubByOption
    {
        [DataMember]
        public IdNamePair[] ClubBy { get; set; }

        [DataMember]
        public bool IsDontClubIfRateDifferent { get; set; }
    }
}
