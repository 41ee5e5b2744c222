namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The company preferences a report's conversions follow: whether numbers show their
    /// digit-group separators (the Dates preference NumericSeparator).
    /// </summary>
    public class RDPreferenceData
    {
        public bool IsNumericSeparator { get; set; }
    }
}
