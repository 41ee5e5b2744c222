namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The preference category of the common settings (GetPreferenceValue's category): 0, as
    /// the price books read their other site settings.
    /// </summary>
    public enum ModuleId : byte
    {
        Common = 0
    }
}
