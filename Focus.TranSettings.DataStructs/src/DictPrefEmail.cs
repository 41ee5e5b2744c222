namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Mail preference fields of the dictionary; numbered in order.
    /// </summary>
    public enum DictPrefEmail
    {
        From,
        Password
    }
}
