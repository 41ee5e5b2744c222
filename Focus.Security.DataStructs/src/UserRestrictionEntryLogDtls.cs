/*
 * Carries one change to a user's master restriction as a WCF data contract, keeping the old and
 * new numbers side by side.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A changed master restriction of a user, before and after.
    /// </summary>
    [Serializable, DataContract]
    public class UserRestrictionEntryLogDtls
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int MastertypeId { get; set; }

        /// <summary>
        /// A plain flag. How it relates to the old and new values is left to the code that fills
        /// it.
        /// </summary>
        [DataMember]
        public bool IsAdd { get; set; }

        [DataMember]
        public int OldValue { get; set; }

        [DataMember]
        public int NewValue { get; set; }

        [DataMember]
        public int OldEntryValue { get; set; }

        [DataMember]
        public int NewEntryValue { get; set; }
    }
}
