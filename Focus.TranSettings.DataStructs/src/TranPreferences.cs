namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference ids of the TranPreferences category: the master type of the fixed-asset tag
    /// (010's stock allocation of inwards). No source gives the id: numbered from 1.
    /// </summary>
    public enum TranPreferences
    {
        FATagName = 1
    }
}
