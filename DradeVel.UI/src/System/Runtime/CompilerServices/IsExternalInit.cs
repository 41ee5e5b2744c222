namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The marker the compiler needs for the init members of the grouping keys' records, which net48 does not hold.
    /// </summary>
    internal static class IsExternalInit
    {
    }
}
