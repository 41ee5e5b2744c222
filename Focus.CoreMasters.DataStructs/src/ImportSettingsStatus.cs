namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// NoData is 0, so a default or uninitialized status reads as NoData rather than Success.
    /// </summary>
    public enum ImportSettingsStatus
    {
        NoData,
        Success,
        Partial,
        Failure,
        // the template import (TemplateCompany) reads a failure as Failed, the server's -1/-3/0
        // codes as Exception and its 2 as VersionMismatch
        Failed = Failure,
        Exception = 4,
        VersionMismatch = 5,
    }
}
