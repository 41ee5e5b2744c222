namespace DradeVel.DataStructs
{
    /// <summary>
    /// The version mark that 016's GSTR2AW.cs leaves out of its JSON lines (rows whose sVersion is it).
    /// No source gives the stored text and no query of this program selects an sVersion: it is its own name.
    /// </summary>
    public static class GSTR1Constants
    {
        public const string OldVersion = "OldVersion";
    }
}
