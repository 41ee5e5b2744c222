/*
 * Carries a full user record between tiers as a WCF data contract that is also marked
 * Serializable. Every property is a DataMember, so each part travels with the object, including
 * the nested DomainRestrictions and MasterPermission arrays and the UserPOSData object. The class
 * holds values only: no rule about password, lock-out, dates or limits is applied here.
 * Reference-typed members stay null until a caller sets them.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A user: login, password policy, role, contacts, restrictions by date, time, domain and master, and POS limits.
    /// </summary>
    [Serializable, DataContract]
    public class UserData
    {
        [DataMember]
        public int UserID { get; set; }

        [DataMember]
        public string LoginName { get; set; }

        [DataMember]
        public string LoginAbbreviation { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public int PasswordPolicy { get; set; }

        [DataMember]
        public string PasswordPolicyName { get; set; }

        [DataMember]
        public string FullName { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string EmailPwd { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public string Mobile { get; set; }

        [DataMember]
        public byte[] UserPhoto { get; set; }

        [DataMember]
        public byte[] UserSignature { get; set; }

        /// <summary>
        /// GroupData and ERPRole are IdNamePair objects, while CRMRole is a plain int, so the two
        /// kinds of role are serialized differently.
        /// </summary>
        [DataMember]
        public IdNamePair GroupData { get; set; }

        [DataMember]
        public IdNamePair ERPRole { get; set; }

        [DataMember]
        public int CRMRole { get; set; }

        [DataMember]
        public string SecurityQues { get; set; }

        [DataMember]
        public string SecurityAnswer { get; set; }

        [DataMember]
        public int LinkType { get; set; }

        [DataMember]
        public int LinkTypeValue { get; set; }

        [DataMember]
        public string DomainName { get; set; }

        [DataMember]
        public string DomainUser { get; set; }

        [DataMember]
        public bool AccountDisabled { get; set; }

        [DataMember]
        public bool EmailNotification { get; set; }

        [DataMember]
        public bool MultiLogin { get; set; }

        [DataMember]
        public bool EmailOnLoginFailure { get; set; }

        [DataMember]
        public bool EmailOnLoginSucess { get; set; }

        [DataMember]
        public bool DoNotLockAcct { get; set; }

        [DataMember]
        public bool IsEmailAuthPermission { get; set; }

        [DataMember]
        public bool IsHistoryAvailable { get; set; }

        [DataMember]
        public int Status { get; set; }

        /// <summary>
        /// Held as a long, while the other date and time fields in this class are ints.
        /// </summary>
        [DataMember]
        public long LockedTill { get; set; }

        /// <summary>
        /// A byte holds values from 0 to 255. How those values map to days is decided by the code
        /// that reads it.
        /// </summary>
        [DataMember]
        public byte Weekdays { get; set; }

        /// <summary>
        /// Range boundaries are stored as separate ints, with no check here that a start does not
        /// come after its end.
        /// </summary>
        [DataMember]
        public int BlockFromDate { get; set; }

        [DataMember]
        public int BlockToDate { get; set; }

        [DataMember]
        public int RestrictionStartDate { get; set; }

        [DataMember]
        public int RestrictionEndDate { get; set; }

        [DataMember]
        public int RestrictionStartTime { get; set; }

        [DataMember]
        public int RestrictionEndTime { get; set; }

        /// <summary>
        /// Location and LocationId are two independent ints, and this class does not tie them
        /// together.
        /// </summary>
        [DataMember]
        public int Location { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public int Language { get; set; }

        [DataMember]
        public int AltLanguage { get; set; }

        [DataMember]
        public int TimeZone { get; set; }

        [DataMember]
        public int UserAccess { get; set; }

        [DataMember]
        public int NoOfInvalidAttempts { get; set; }

        /// <summary>
        /// Five decimal slots named only by index. Their meaning is set by the code that fills
        /// them.
        /// </summary>
        [DataMember]
        public decimal UserValue0 { get; set; }

        [DataMember]
        public decimal UserValue1 { get; set; }

        [DataMember]
        public decimal UserValue2 { get; set; }

        [DataMember]
        public decimal UserValue3 { get; set; }

        [DataMember]
        public decimal UserValue4 { get; set; }

        /// <summary>
        /// These arrays stay null until assigned. A null array and an empty array serialize
        /// differently.
        /// </summary>
        [DataMember]
        public DomainRestrictions[] DomainRestrictions { get; set; }

        [DataMember]
        public MasterPermission[] MasterPermission { get; set; }

        /// <summary>
        /// Null until assigned; when set, it is serialized as a nested data contract.
        /// </summary>
        [DataMember]
        public UserPOSData POSData { get; set; }

        /// <summary>
        /// The audit ids and the date and time parts are all ints, and this class sets none of them
        /// automatically.
        /// </summary>
        [DataMember]
        public int CreatedBy { get; set; }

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
