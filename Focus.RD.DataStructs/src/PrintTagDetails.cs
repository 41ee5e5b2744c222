using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The report service's answer to an account-ageing request (RDMethods.AccountAgeing): the
    /// ageing of each account asked for.
    /// </summary>
    [Serializable, DataContract]
    public class PrintTagDetails
    {
        [DataMember]
        public AccountAgeingDetails[] AgeingDetails { get; set; }
    }
}
