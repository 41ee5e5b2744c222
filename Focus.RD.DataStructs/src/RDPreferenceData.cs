namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The company preferences a report's conversions follow: whether numbers show their
    /// digit-group separators (the Dates preference NumericSeparator).
    /// </summary>
    public class RDPreferenceData
    {
        public bool IsNumericSeparator { get; set; }

        public RDPreferenceData()
        {
        }

        /// <summary>
        /// The transaction preferences a report's values are shown with: how exchange rates are
        /// shown, whether values are rounded, whether the print is compact.
        /// </summary>
        public RDPreferenceData(byte byExchangeRate, bool bRound, bool bCompact)
        {
            ExchangeRate = byExchangeRate;
            Round = bRound;
            Compact = bCompact;
        }

        public byte ExchangeRate { get; set; }

        public bool Round { get; set; }

        public bool Compact { get; set; }
    }
}
