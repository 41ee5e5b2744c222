namespace Focus.Common.DataStructs
{
    /// <summary>
    /// FieldExternalModuleEvents: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum FieldExternalModuleEvents
    {
        AfterValChange = 1,
        EntredAndNotChanged = 2,
        Exited = 3,
        GotFocus = 4,
        LostFocus = 5,
        OnFieldEnter = 6,
        OnFieldLeave = 7,
    }
}
