namespace DravaTra.DataStructs.Utilities
{
    /// <summary>
    /// The level a scheduling error is logged with; LOGClass.LogMessage takes it as the index of
    /// the calling method in the stack trace, so ERROR names the method that caught the error.
    /// </summary>
    public static class LOGLEVEL
    {
        public const int ERROR = 0;
    }
}
