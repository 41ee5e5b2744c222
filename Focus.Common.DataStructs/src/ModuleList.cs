namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The program's modules as alerts name the module they come from (ModuleId): a report's
    /// alert opens no screen, a transaction's or printing's alert opens its voucher. No source
    /// gives the numbers; numbered in order from 1.
    /// </summary>
    public enum ModuleList
    {
        Reports = 1,
        Transaction,
        Printing,
        // 028's bins popup tests these as bits of the company's modules (ModulesImplemented): the
        // warehouse management module (ModulesImplemented.Wms) and its third-party logistics
        // kind (a free bit, no source gives it)
        WMS = 0x200,
        WMSTWOPL = 0x1000,
        // 028's reservation (as ModulePacks) names the third-party logistics bit so
        THREEPL = WMSTWOPL
    }
}
