namespace Focus.Company.DataStructs
{
    /// <summary>
    /// Which login the machine (MAC address) settings of a user are asked for.
    /// </summary>
    public enum MACAddressTablePreferences
    {
        UserLogin,
        UserPosLogin
    }
}
