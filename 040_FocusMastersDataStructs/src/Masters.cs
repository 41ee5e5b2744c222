namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The master types a look-up column names by kind (010's PDC conversion: the bank account
    /// look-up), as 038's MasterType numbers them.
    /// </summary>
    public enum Masters
    {
        Account = (int)Focus.Common.DataStructs.MasterType.Account,
    }
}
