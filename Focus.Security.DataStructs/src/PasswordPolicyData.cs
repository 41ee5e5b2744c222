/*
 * Carries a password policy between tiers as a WCF data contract, with every property a
 * DataMember. The class enforces none of the rules it stores, so any check of length, reuse or
 * lock-out happens wherever it is consumed.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A password policy: length, complexity, expiry, reuse and lock-out rules.
    /// </summary>
    [Serializable, DataContract]
    public class PasswordPolicyData
    {
        [DataMember]
        public int PolicyID { get; set; }

        [DataMember]
        public string PolicyName { get; set; }

        /// <summary>
        /// The numbers are plain ints with no range check here, so zero or negative values pass
        /// through unchanged.
        /// </summary>
        [DataMember]
        public int MinimumPwdLength { get; set; }

        [DataMember]
        public int PwdComplexity { get; set; }

        [DataMember]
        public int DoNotAllowPreviousPWD { get; set; }

        [DataMember]
        public int PwdExpiryDays { get; set; }

        [DataMember]
        public int NoOfInvalidAttempts { get; set; }

        [DataMember]
        public int LockOutPeriod { get; set; }

        [DataMember]
        public int LockOutUnit { get; set; }

        [DataMember]
        public bool CannotChangePwd { get; set; }

        [DataMember]
        public bool ChangePwdAtLogin { get; set; }

        [DataMember]
        public bool SendEmail { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }

        /// <summary>
        /// The created and modified dates and times are ints, not DateTime, and their encoding is
        /// set by whoever fills them.
        /// </summary>
        [DataMember]
        public int CreatedDate { get; set; }

        [DataMember]
        public int CreatedTime { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        [DataMember]
        public int ModifiedDate { get; set; }

        [DataMember]
        public int ModifiedTime { get; set; }
    }
}
