namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Starts at 1, so an unset 0 is not a defined priority.
    /// </summary>
    public enum PriorityType
    {
        Low = 1,
        Normal = 2,
        High = 3,
        // 010's quantity-wise allocation lists Normal, Moderate, High; no source gives its number
        Moderate = 4,
        // 010's assigned-users control's name of the middle priority
        Medium = Moderate
    }
}
