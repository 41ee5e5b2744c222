namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Fields of the Commerce preference category (iFieldId of cCore_PreferenceVal).
    /// </summary>
    public enum CommercePreference
    {
        SubUnits = 0
    }
}
