namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The kind of security item in a synchronization status (SyncStatus.iDocumentType): the import
    /// writes 0 for password policies, 1 for profiles, 2 for roles, 3 for users.
    /// </summary>
    public enum SecurityType
    {
        PWD_POLICY = 0,
        PROFILE = 1,
        ROLE = 2,
        USER = 3
    }
}
