namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Preference ids of the POS configuration category (PreferenceCategories.PosConfiguration).
    /// No source gives the ids: numbered from 1.
    /// </summary>
    public enum PosConfiguration
    {
        PalletizingMode = 1
    }
}
