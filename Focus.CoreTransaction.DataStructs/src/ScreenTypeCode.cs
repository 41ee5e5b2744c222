namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// The screens whose grid layout the core-transaction service keeps under a screen type id
    /// beside ScreenTypeId's: the load summary of the allocated users (010's wndLoadSummary). No
    /// source gives its number: the next after ScreenTypeId's.
    /// </summary>
    public enum ScreenTypeCode
    {
        DataCapturingLoadSummary = 7
    }
}
