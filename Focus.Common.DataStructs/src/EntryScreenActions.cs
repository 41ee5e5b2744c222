namespace Focus.Common.DataStructs
{
    /// <summary>
    /// EntryScreenActions: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum EntryScreenActions
    {
        Sms = 0x00000001,
    }
}
