namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Modules implemented in a company (bits of tCore_Company_Details.iModulesImplemented).
    /// </summary>
    public enum EnumModules
    {
        SubLedger = 0x1,
        EInvoicing = 0x2
    }
}
