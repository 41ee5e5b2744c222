namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference categories of the dictionary; numbered in order.
    /// </summary>
    public enum DictPrefCategory
    {
        Email
    }
}
