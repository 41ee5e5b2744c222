namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The module a price book authorization's alerts belong to (mCore_Alert.iModuleId): the
    /// core masters, 1 as MenuTypes numbers the modules.
    /// </summary>
    public enum AlertModule
    {
        PriceBook = 1
    }
}
