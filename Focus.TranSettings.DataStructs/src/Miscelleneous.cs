namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the miscellaneous category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum Miscelleneous
    {
        FlowOfLedgersInTranscations,
        LocalCurrencyExchangeRate,
        AllowCustomerPortal,
        /// <summary>How the local currency is noted (008's day-out); numbered on.</summary>
        LocalCurrencyNotation,
        // 008's budget mails: the attachments' file format and the default currency (numbered on); the
        // numeric separator is field 12 as Budget's comment gives it.
        FileFormat,
        DefaultCurrencyId,
        NumericSeparator = 12,
        // 018's customer portal: the same preferences under its names, and whether the portal takes
        // the customers' e-mail from the company master (numbered on)
        IniialFileFormat = FileFormat,
        CurrencySymbol = DefaultCurrencyId,
        StorePortalEmailinCompanyMaster = NumericSeparator + 1
    }
}
