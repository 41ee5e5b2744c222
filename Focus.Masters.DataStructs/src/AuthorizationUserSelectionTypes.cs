namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// How many of a level's approvers must approve (iUserSelectionTypeId of an authorization
    /// level): one or more, all, a majority (over 50%), or at least the level's percentage. No
    /// source gives the stored numbers: numbered in order.
    /// </summary>
    public enum AuthorizationUserSelectionTypes
    {
        Oneormore,
        All,
        Majority,
        Variable
    }
}
