namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference ids of the transaction preferences' precisions (decimal places). No source gives
    /// the ids: numbered in order from 1.
    /// </summary>
    public enum PrecisionPreferences
    {
        Quantity = 1
    }
}
