using System;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A saved report layout, as the report service returns it (RDMethods.GetReport).
    /// </summary>
    [Serializable]
    public class _Reports
    {
    }
}
