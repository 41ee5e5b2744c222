namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The marker the compiler needs for the init members of the grouping keys' records, which net48
    /// does not hold (internal, so each assembly with records holds its own, as 295's for DradeVel.BL).
    /// </summary>
    internal static class IsExternalInit
    {
    }
}
