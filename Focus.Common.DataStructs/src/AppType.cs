namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The application asking for a company database (DatabaseWrapper.GetDatabase's type).
    /// </summary>
    public enum AppType
    {
        Base
    }
}
