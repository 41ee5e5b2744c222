/*
 * Lists revision approval states from Pending (0) through PartialApproved and Approved to Rejected
 * (3).
 */
namespace Focus.CoreTransaction.DataStructs
{
    public enum ReviseStatus
    {
        Pending,
        PartialApproved,
        Approved,
        Rejected
    }
}
