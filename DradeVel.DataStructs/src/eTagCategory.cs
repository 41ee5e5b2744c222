namespace DradeVel.DataStructs
{
    /// <summary>
    /// Tag columns of tCore_Data_Tags (iTag{n}): the sub-ledger account is tag 50, as the other GST queries join it.
    /// </summary>
    public enum eTagCategory
    {
        Ledger = 50
    }
}
