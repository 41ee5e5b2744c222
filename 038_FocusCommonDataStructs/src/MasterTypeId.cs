using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Master types that are looked up by kind.
    /// </summary>
    public enum MasterTypeId
    {
        AccountGroup,
        ProductGroup
    }
}
