namespace DravaTra.DataStructs
{
    /// <summary>
    /// MRP bits of tCore_Company_Details.iModulesImplemented: MRP is the bit the voucher settings
    /// test (Focus.TranSettings.DataStructs' Modules.MRP, 0x10); the MRP 8 bit is not in the
    /// source: the next free bit after READYMADE (0x20).
    /// </summary>
    public enum CompanyDetails
    {
        MRP = 0x10,
        MRP8 = 0x40
    }
}
