namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The built-in ERP roles; a role above Supervisor is a user-defined role whose master rights
    /// are checked. Only Supervisor is named in the source; the option lists compare the role
    /// read from the preference against 2.
    /// </summary>
    public enum DefaultUserRoles
    {
        Administrator = 1,
        Supervisor = 2
    }
}
