using System;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// One pending authorization stage with its approvals counted (the masters', price book's and
    /// QC's authorizations read it to decide whether the stage is through): the stage and its
    /// node, how many of its users approved of how many, its rule (user selection type,
    /// percentage, mode), the record, and the user, sequence and role flag of the stage.
    /// </summary>
    public class AutorizedCount
    {
        public int iAuthId { get; set; }
        public int iAuthNodeId { get; set; }
        public int iAuthorisedCount { get; set; }
        public int iTotalCount { get; set; }
        public int iUserSelectionTypeId { get; set; }
        public decimal fPercentage { get; set; }
        public int iMasterId { get; set; }
        public int iAuthorizationMode { get; set; }
        public bool bSuspendCreditLimit { get; set; }
        public int iKeepUnpostedFinalStatus { get; set; }
        public int iSequenceNo { get; set; }
        public int iUserId { get; set; }
        public bool bRole { get; set; }
    }
}
