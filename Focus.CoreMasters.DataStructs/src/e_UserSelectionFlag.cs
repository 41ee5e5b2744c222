namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// What an authorization level's user selection names (iUserSelectionFlag): 0 a user, as
    /// 018's Authorization stores it.
    /// </summary>
    public enum e_UserSelectionFlag
    {
        User = 0
    }
}
