namespace Focus.Common
{
    /// <summary>
    /// How a user's machine is checked at login (AlterLanguageAndPosUser.PrefValMacAddr): 1, the
    /// outlet and counter come from the machine's MAC address, as the login windows compare it.
    /// </summary>
    public enum UserMacAddressPreferences
    {
        None = 0,
        CheckMacAddress = 1
    }
}
