using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How a scheduled task's method is reached: in an assembly or through a WCF service.
    /// </summary>
    public enum AddressType
    {
        None,
        ASSEMBLY,
        WCF
    }
}
