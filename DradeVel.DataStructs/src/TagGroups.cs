namespace DradeVel.DataStructs
{
    /// <summary>
    /// Tag columns of tCore_Data_Tags (iTag{n}) as 016's GSTR2AW.cs names them: the party's GST
    /// identity, the sub-ledger account, is tag 50, as the other GST queries join it (see GLTags).
    /// </summary>
    public enum TagGroups
    {
        GSTIdentity = 50
    }
}
