/*
 * Each tax head has its own TaxpayablePaid type, while intr, fee, pen and other share the cash
 * variant. flag is a plain string, and every member is null until assigned.
 */
namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// Table 9 of GSTR-9: tax payable and paid per head.
    /// </summary>
    public class Table9
    {
        public string flag { get; set; }
        public TaxpayablePaidIGSTTaxes iamt { get; set; }
        public TaxpayablePaidCGSTTaxes camt { get; set; }
        public TaxpayablePaidSGSTTaxes samt { get; set; }
        public TaxpayablePaidCessTaxes csamt { get; set; }
        public TaxpayablePaidCashTaxes intr { get; set; }
        public TaxpayablePaidCashTaxes fee { get; set; }
        public TaxpayablePaidCashTaxes pen { get; set; }
        public TaxpayablePaidCashTaxes other { get; set; }
    }
}
