namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference names read by name; numbered in order.
    /// </summary>
    public enum pref
    {
        use_batch_item,
        final_balance_display_order
    }
}
