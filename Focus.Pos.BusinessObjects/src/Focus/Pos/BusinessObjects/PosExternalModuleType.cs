/*
 * Kinds of external module, stored as a short; DLL, at 0, is the only member.
 */
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    public enum PosExternalModuleType : short
    {
        [Description("DLL")]
        DLL = 0
    }
}
