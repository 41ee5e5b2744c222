namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Which post-dated cheques 008's PDC list takes: All, received and issued alike. No source gives
    /// the value.
    /// </summary>
    public enum _PDCTypes
    {
        All
    }
}
