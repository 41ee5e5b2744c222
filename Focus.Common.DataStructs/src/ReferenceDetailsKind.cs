namespace Focus.Common.DataStructs
{
    /// <summary>
    /// ReferenceDetailsKind: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum ReferenceDetailsKind
    {
        OnAccount = 1,
        OnAdvAccount = 2,
    }
}
