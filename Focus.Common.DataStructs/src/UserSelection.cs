namespace Focus.Common.DataStructs
{
    /// <summary>
    /// An authorization level's approval rule (AuthorizationDetails.UserSelectionType,
    /// iUserSelectionTypeId): 0, its users one by one (any one of them authorizes), as
    /// Authorization.UpdateAuthorizationDetailsStatus counts it; the other rules (all, half, a
    /// percentage) nothing names.
    /// </summary>
    public enum UserSelection
    {
        Users = 0
    }
}
