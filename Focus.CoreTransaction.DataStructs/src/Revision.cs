namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A budget plan's revisions as 010's budget planning numbers them: a new plan starts at its
    /// first revision, 1.
    /// </summary>
    public enum Revision
    {
        First = 1
    }
}
