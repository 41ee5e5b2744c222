/*
 * Records of approved actions on transactions, a sync variant that adds created and modified
 * stamps and editing details, and an import/export wrapper holding a list of sync records on top
 * of ImportExportBase. Every type is a data contract and every property a data member, so all of
 * them travel when serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class ActionsApproved
    {
        [DataMember()]
        public long TransactionId { get; set; }
        /// <summary>
        /// Approval time is a long, not a DateTime; CreatedDate and ModifiedDate in the sync type
        /// use the same long form.
        /// </summary>
        [DataMember()]
        public long ApprovedDateTime { get; set; }
        [DataMember()]
        public int ActionType { get; set; }
        [DataMember()]
        public int ApprovedBy { get; set; }
        [DataMember()]
        public string VoucherNo { get; set; }

        [DataMember()]
        public bool IsFooter { get; set; }

        [DataMember()]
        public int LocationId { get; set; }

        [DataMember()]
        public int SerialNo { get; set; }

        [DataMember()]
        public string Remarks { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ActionsApprovedSync : ActionsApproved
    {
        [DataMember()]
        public long CreatedDate { get; set; }
        [DataMember()]
        public long ModifiedDate { get; set; }
        [DataMember()]
        public int EditingLocation { get; set; }
        [DataMember()]
        public bool EditedFrom { get; set; }

    }

    /// <summary>
    /// Carries sync records, so each exported entry includes the stamps and editing location as
    /// well as the base approval fields.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ActionsApprovedImportExport : ImportExportBase
    {
        [DataMember()]
        public List<ActionsApprovedSync> ActionApprovedList { get; set; }
    }
}
