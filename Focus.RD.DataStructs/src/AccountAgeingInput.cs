using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// What the voucher print asks the report service for an account's ageing
    /// (RDMethods.AccountAgeing): the accounts, the date the ageing runs to, the language and
    /// whether the month-wise slab is wanted.
    /// </summary>
    [Serializable, DataContract]
    public class AccountAgeingInput
    {
        [DataMember]
        public int[] MasterIds { get; set; }

        [DataMember]
        public int EndDate { get; set; }

        [DataMember]
        public int LanguageId { get; set; }

        [DataMember]
        public bool IncludeMonthlySlab { get; set; }
    }
}
