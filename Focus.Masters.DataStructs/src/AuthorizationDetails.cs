using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A level (node) of an authorization flow (mCore_AuthorizationDetails_&lt;year&gt;): when it
    /// applies, who authorizes, and the mails, SMS and alerts sent as a document is received,
    /// approved, rejected or stopped at it.
    /// </summary>
    [Serializable, DataContract]
    public class AuthorizationDetails
    {
        [DataMember]
        public int AuthorizationDetailId { get; set; }
        /// <summary>
        /// 0-based level of the node in its stage.
        /// </summary>
        [DataMember]
        public int Level { get; set; }
        [DataMember]
        public int Stage { get; set; }
        [DataMember]
        public bool NodeType { get; set; }
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// The condition text a migrated level carried.
        /// </summary>
        [DataMember]
        public string Condition { get; set; }
        [DataMember]
        public string Formula { get; set; }
        [DataMember]
        public bool LineWiseAutorization { get; set; }
        [DataMember]
        public bool Creditlimitexceeded { get; set; }
        [DataMember]
        public bool CreditDaysexceeded { get; set; }
        [DataMember]
        public bool Budgetexceeded { get; set; }
        [DataMember]
        public bool NegativeStockcheck { get; set; }
        [DataMember]
        public bool Negativecashcheck { get; set; }
        [DataMember]
        public bool ConditionNotReq { get; set; }
        [DataMember]
        public bool DateRange { get; set; }
        [DataMember]
        public int FromDate { get; set; }
        [DataMember]
        public int ToDate { get; set; }
        [DataMember]
        public bool TimeRange { get; set; }
        [DataMember]
        public int FromTime { get; set; }
        [DataMember]
        public int ToTime { get; set; }
        [DataMember]
        public int Status { get; set; }
        [DataMember]
        public bool SuspendCreditLimit { get; set; }
        [DataMember]
        public int AuthorizationMode { get; set; }
        [DataMember]
        public int KeepUnposted { get; set; }
        [DataMember]
        public bool Received { get; set; }
        [DataMember]
        public bool Approved { get; set; }
        [DataMember]
        public bool Rejected { get; set; }
        [DataMember]
        public bool Stopped { get; set; }
        [DataMember]
        public int ReceivedEmailTemplateId { get; set; }
        [DataMember]
        public int ReceivedEmailHeaderTemplateId { get; set; }
        [DataMember]
        public int ReceivedSmsTemplateId { get; set; }
        [DataMember]
        public int ReceivedRecipientId { get; set; }
        [DataMember]
        public int ReceivedAlertTemplateId { get; set; }
        [DataMember]
        public int ApprovedEmailTemplateId { get; set; }
        [DataMember]
        public int ApprovedEmailHeaderTemplateId { get; set; }
        [DataMember]
        public int ApprovedSmsTemplateId { get; set; }
        [DataMember]
        public int ApprovedRecipientId { get; set; }
        /// <summary>
        /// The alert template sent on approval.
        /// </summary>
        [DataMember]
        public int ApprovedAlertMsg { get; set; }
        [DataMember]
        public int RejectedEmailTemplateId { get; set; }
        [DataMember]
        public int RejectedEmailHeaderTemplateId { get; set; }
        [DataMember]
        public int RejectedSmsTemplateId { get; set; }
        [DataMember]
        public int RejectedRecipientId { get; set; }
        /// <summary>
        /// The alert template sent on rejection.
        /// </summary>
        [DataMember]
        public int RejectedAlertMsg { get; set; }
        [DataMember]
        public int StoppedEmailTemplateId { get; set; }
        [DataMember]
        public int StoppedEmailHeaderTemplateId { get; set; }
        [DataMember]
        public int StoppedSmsTemplateId { get; set; }
        [DataMember]
        public int StoppedRecipientId { get; set; }
        /// <summary>
        /// The alert template sent when the flow is stopped.
        /// </summary>
        [DataMember]
        public int StoppedAlertMsg { get; set; }
        [DataMember]
        public int UserSelectionType { get; set; }
        /// <summary>
        /// Whom the level names: 0 users, 1 roles, 2 designations.
        /// </summary>
        [DataMember]
        public int UserSelectionFlag { get; set; }
        [DataMember]
        public decimal Percentage { get; set; }
        [DataMember]
        public bool MarkDeleted { get; set; }
        [DataMember]
        public byte UndoAutherizationOnEditing { get; set; }
        [DataMember]
        public bool AskRemarksonapproval { get; set; }
        [DataMember]
        public bool AskremarksonRejection { get; set; }
        [DataMember]
        public bool ApprovalRemarksMandatory { get; set; }
        [DataMember]
        public bool RejectionRemarksMandatory { get; set; }
        [DataMember]
        public int UndoAutherization { get; set; }
        [DataMember]
        public int StatusUpdate { get; set; }
        [DataMember]
        public string Reason { get; set; }
        /// <summary>
        /// Every user of the level must approve.
        /// </summary>
        [DataMember]
        public bool AllinLevel { get; set; }
        /// <summary>
        /// The conditions under which the level applies.
        /// </summary>
        [DataMember]
        public AdvanceFilterQuery[] FilterCondition { get; set; }
        [DataMember]
        public List<AuthorizationUserSelection> ListAuthorizationUserSelection { get; set; }
        [DataMember]
        public List<AuthorizationEscalation> ListAuthorizationEscalation { get; set; }
        /// <summary>
        /// User selections removed in the editor, marked deleted on save.
        /// </summary>
        [DataMember]
        public int[] DeletedUserSelection { get; set; }
        /// <summary>
        /// Escalations removed in the editor, marked deleted on save.
        /// </summary>
        [DataMember]
        public int[] DeletedEscalation { get; set; }
    }
}
