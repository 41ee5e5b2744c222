namespace Focus.QC.DataStructs
{
    /// <summary>
    /// iStatus of a QC authorization user row as the approval history reads it: 2 rejected, 3 a
    /// modification of the document (Focus.RD.DataStructs.AprrovalStatus' numbers); LEVEL, handed
    /// to the history queries but not read by them, is numbered first.
    /// </summary>
    public enum ApprovalStatus
    {
        LEVEL = 0,
        REJECTED = 2,
        PENDING_MODIFY = 3
    }
}
