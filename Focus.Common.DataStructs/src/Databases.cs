namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Databases: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum Databases
    {
        Body = 0x00000001,
        Ledger = 0x00000002,
        R_BookType = 0x00000004,
    }
}
