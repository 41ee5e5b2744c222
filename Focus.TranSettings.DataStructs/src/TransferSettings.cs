namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the transfer settings (PreferenceCategories.TransfersSettings): whether
    /// the put-away confirmation may take the line to another bin (008's clsAssignedUsers); no source
    /// gives the numbers, numbered in order.
    /// </summary>
    public enum TransferSettings
    {
        bAllowChangingBin2InPutAwayConfirmation
    }
}
