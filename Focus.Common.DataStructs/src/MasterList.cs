namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Master types by their table (iMasterTypeId): the account master is 1, as MasterType
    /// numbers it.
    /// </summary>
    public enum MasterList
    {
        Account_Head = MasterType.Account
    }
}
