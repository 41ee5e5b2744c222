namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Display control of a voucher field; numbered in order.
    /// </summary>
    public enum DisplayControl
    {
        Combo,
        Checkbox
    }
}
