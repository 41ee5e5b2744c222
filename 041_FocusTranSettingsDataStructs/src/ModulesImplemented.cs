using System;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Bits of tCore_Company_Details.iModulesImplemented that _company.isModuleImplemented tests.
    /// No caller names a module yet, so it holds no members.
    /// </summary>
    [Flags]
    public enum ModulesImplemented
    {
    }
}
