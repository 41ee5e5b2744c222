using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The modules a company implements, as bits of tCore_Company_Details.iModulesImplemented; the sub-ledger
    /// of receivables (whose vendors are kept in mCore_SubLedger) is the only one read. No source gives the bit.
    /// </summary>
    [Flags]
    public enum ImplementedModules
    {
        None = 0,
        AccountsReceivables = 1,
        // 018's customer portal's name of the same bit (its IsSubLedger reads it as 011's does)
        SubLedger = AccountsReceivables
    }
}
