namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Method codes of the Company service: element 0 of the Input's parameters.
    /// </summary>
    public enum CompanyMethods
    {
        CompanyDbPath,
        RePublishShortLedgers
    }
}
