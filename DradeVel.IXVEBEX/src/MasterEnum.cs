namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The product master's HSN field id, 303714 as BLPreferences' product import sets it.
    /// </summary>
    public enum MasterEnum
    {
        HSNSACCode = 303714
    }
}
