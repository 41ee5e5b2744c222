/*
 * Describes one void on a transaction: remark, waiter, old and new quantity, new gross and the
 * approvals behind it. No value is derived here, so the caller must fill the quantities and the
 * gross consistently.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class VoidDataPos
    {
        [DataMember]
        public long lTransactionId { get; set; }
        [DataMember]
        public int iRemarkId { get; set; }
        [DataMember]
        public decimal dOldQty { get; set; }
        [DataMember]
        public decimal dNewQty { get; set; }
        [DataMember]
        public int iWaiterId { get; set; }
        [DataMember]
        public decimal dNewGross { get; set; }
        [DataMember]
        public List<ActionsApproved> lstActionsApproved { get; set; }
    }
}
