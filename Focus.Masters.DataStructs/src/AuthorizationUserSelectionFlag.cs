namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// iUserSelectionFlag of an authorization level: 0 when its approvers are users (no one has
    /// to be picked from a role), as the levels store it (user id when 0, role id otherwise).
    /// </summary>
    public enum AuthorizationUserSelectionFlag
    {
        UserSelectionNotReq = 0
    }
}
