using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An authorization flow (mCore_Authorization_&lt;year&gt;): the document it guards, what happens to a document while it waits, and its levels.
    /// </summary>
    [Serializable, DataContract]
    public class AuthorizationMasterTrans
    {
        [DataMember]
        public int AuthorizationId { get; set; }
        [DataMember]
        public string AuthorizationName { get; set; }
        /// <summary>
        /// What the flow guards (masters, vouchers, …).
        /// </summary>
        [DataMember]
        public byte AuthorizationType { get; set; }
        /// <summary>
        /// The master type or voucher type guarded.
        /// </summary>
        [DataMember]
        public int DocumentId { get; set; }
        [DataMember]
        public bool Active { get; set; }
        [DataMember]
        public int EffectiveDate { get; set; }
        [DataMember]
        public int KeepUnpostedInitialStatus { get; set; }
        [DataMember]
        public bool KeepUnpostedInitialSuspendCreditLimit { get; set; }
        [DataMember]
        public int KeepUnpostedFinalStatus { get; set; }
        [DataMember]
        public int KeepUnpostedInitialRejection { get; set; }
        [DataMember]
        public bool ActionOnInitialRejectionSuspendedVendorData { get; set; }
        [DataMember]
        public bool ActionOnInitialRejectionSuspendedMrpData { get; set; }
        [DataMember]
        public bool Alwaysauthorizationstartsfromfirstlevel { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public bool EditedFrom { get; set; }
        /// <summary>
        /// The account types the flow applies to.
        /// </summary>
        [DataMember]
        public short[] AccountTypeSelected { get; set; }
        [DataMember]
        public int CreatedBy { get; set; }
        [DataMember]
        public int CreatedDate { get; set; }
        [DataMember]
        public int ModifiedBy { get; set; }
        [DataMember]
        public int ModifiedDate { get; set; }
        [DataMember]
        public bool MarkDeleted { get; set; }
        [DataMember]
        public AuthorizationDetails[] AuthorizationDetails { get; set; }
        /// <summary>
        /// Levels removed in the editor.
        /// </summary>
        [DataMember]
        public int[] DeletedAuthorizationDetailsIds { get; set; }
        /// <summary>
        /// The SMS templates its levels send.
        /// </summary>
        [DataMember]
        public SMSTemplates[] SmsTemplateAuthCollection { get; set; }
    }
}
