namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The common preferences' fields 008's PDC list reads: digit grouping (the numeric separator),
    /// which Miscelleneous.NumericSeparator numbers 12.
    /// </summary>
    public enum CommonFields
    {
        DigitGrouping = 12
    }
}
