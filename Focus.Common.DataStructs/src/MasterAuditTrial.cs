namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The kind of change an audit-trail row records (iType of the authorization's audit trail):
    /// no source gives the numbers, numbered in order from 1.
    /// </summary>
    public enum MasterAuditTrial
    {
        Add = 1,
        Edit,
        Delete
    }
}
