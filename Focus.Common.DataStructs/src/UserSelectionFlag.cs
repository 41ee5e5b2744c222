namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How an authorization level's approver is chosen (UserSelectionFlagId): 0 a user, else a
    /// role or a designation, whose id is saved instead of the user's.
    /// </summary>
    public enum UserSelectionFlag
    {
        USER = 0,
        ROLE = 1,
        DESIGNATION = 2
    }
}
