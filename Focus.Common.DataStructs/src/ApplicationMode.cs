namespace Focus.Common.DataStructs
{
    /// <summary>
    /// What the database maintenance builds for: a whole company.
    /// </summary>
    public enum ApplicationMode
    {
        FullCompany
    }
}
