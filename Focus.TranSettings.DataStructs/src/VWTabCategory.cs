namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The tab categories of the settings audit log (iCategoryId); the source names none.
    /// </summary>
    public enum VWTabCategory
    {
    }
}
