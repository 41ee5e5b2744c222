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
    }
}
