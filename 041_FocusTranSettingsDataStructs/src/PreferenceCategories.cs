namespace Focus.TranSettings.DataStructs
{
    public enum PreferenceCategories
    {
        DisplayDate,
        MobilePOS
    }
}
