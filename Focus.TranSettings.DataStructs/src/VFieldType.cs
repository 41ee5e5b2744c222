namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// System or extra voucher field; numbered in order.
    /// </summary>
    public enum VFieldType
    {
        Extra,
        System
    }
}
