namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The status of a record under an authorization flow (a master's iAuthStatus, the
    /// tCore_MasterAuth / tCore_MasterAuthUsers rows' iStatus, a price book's or budget's
    /// authorization row): 0 pending, 1 authorized, 2 rejected, 3 stopped, as
    /// Authorization.SetAuthorizationStatus takes them and its queries match them. The other
    /// names are the same statuses as the other flows call them; Deleted is numbered on after
    /// the secondary rejection (4) that SetAuthorizationStatus writes, no source gives it.
    /// </summary>
    public enum AuthorizationStatus
    {
        Unposted = 0,
        Authorized = 1,
        Authorization = Authorized,
        AutoAuthorized = Authorized,
        Completed = Authorized,
        Rejected = 2,
        Rejection = Rejected,
        Selected = Rejected,
        NotAuthorized = 3,
        Clarifications = NotAuthorized,
        Deleted = 5
    }
}
