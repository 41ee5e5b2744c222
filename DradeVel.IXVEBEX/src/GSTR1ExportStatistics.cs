/*
 * Carries a GSTR-1 export's totals as plain settable properties with no logic of its own:
 * whole-number counts for invoices and errors, and double amounts for every value and tax total.
 */
namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The export summary's totals as GSTR4OfflineW.JsonExcelRowUpdates works them out (GenerateStaticsForResultB2B
    /// from the sales lines, GenerateStaticsForResultCDN from the notes): invoice counts and error
    /// counts, the rest values.
    /// </summary>
    public class GSTR1ExportStatistics
    {
        /// <summary>
        /// Every property starts at zero when the object is created, so a caller can add to a total
        /// without setting it first.
        /// </summary>
        public int TotB2BInvoices { get; set; }
        public double TotB2BTaxableValue { get; set; }
        public double TotB2BCNTaxableValue { get; set; }
        public double TotB2BInvValue { get; set; }
        public double TotB2BInputTax { get; set; }
        public double TotB2BIGSTTax { get; set; }
        public int ErrorGSTB2B { get; set; }
        public double TotB2BExemptInvValue { get; set; }
        public int TotB2CLargeInvoices { get; set; }
        public double TotB2CLargeInvoicesValue { get; set; }
        public double TotB2CLInvValue { get; set; }
        public double TotB2CLInputTax { get; set; }
        public double TotB2CLIGSTTax { get; set; }
        public int ErrorIntraB2CL { get; set; }
        public double TotB2CLExemptInvValue { get; set; }
        public int TotImpGInvoices { get; set; }
        public double TotImpGInvoicesValue { get; set; }
        public double TotEXPInvValue { get; set; }
        public int ErrorIntraEXP { get; set; }
        /// <summary>
        /// Credit-note and debit-note totals are kept in separate properties, and nothing here nets
        /// one against the other.
        /// </summary>
        public double TotCNCDNURTaxableValue { get; set; }
        public double TotCNCDNURExemptInvValue { get; set; }
        public double TotDNCDNURTaxableValue { get; set; }
        public double TotDNCDNURExemptInvValue { get; set; }
    }
}
