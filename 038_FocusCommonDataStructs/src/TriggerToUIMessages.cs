namespace Focus.Common.DataStructs
{
    /// <summary>
    /// TriggerToUIMessages: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum TriggerToUIMessages
    {
        TG_NONE = 1,
    }
}
