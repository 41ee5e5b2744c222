namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The program's own users: a user id at or below System's is granted every action (as the
    /// screens that grant user ids up to 1 everything).
    /// </summary>
    public enum SystemUsers
    {
        System = 1
    }
}
