namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The HSN/SAC code master's type, 3001 as BLPreferences' product import creates it.
    /// </summary>
    public enum EnumMasters
    {
        HSNSACCode = 3001
    }
}
