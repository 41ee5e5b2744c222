namespace Focus.Common.DataStructs
{
    /// <summary>
    /// What a Pronghorn reload refreshes (ReloadSettingsSocket's type): the price book
    /// authorization, 48 as the price book save reloads the price books.
    /// </summary>
    public enum ValueCompareType
    {
        PriceBookAuth = 48
    }
}
