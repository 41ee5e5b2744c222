using System;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Bits of tCore_Company_Details.iModulesImplemented that _company.isModuleImplemented tests.
    /// </summary>
    [Flags]
    public enum ModulesImplemented
    {
        // The warehouse management module (WorkFlow's WMS set-up tests 512).
        Wms = 0x200,
        isWms = Wms,
        CoreWMS = Wms,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        BOM = 0x00000400,
        EMS = 0x00000800,
    }
}
