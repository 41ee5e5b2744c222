namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Modules implemented in a company (bits of tCore_Company_Details.iModulesImplemented).
    /// </summary>
    public enum Modules
    {
        MFGImplemented = 0x1,
        PIImplemented = 0x2
    }
}
