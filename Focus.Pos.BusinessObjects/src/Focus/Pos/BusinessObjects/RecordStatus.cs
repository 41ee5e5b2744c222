/*
 * Record edit state: New is 0, Edited 1 and Deleted 2.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum RecordStatus
    {
        New,
        Edited,
        Deleted
    }
}
