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
        CoreWMS = Wms
    }
}
