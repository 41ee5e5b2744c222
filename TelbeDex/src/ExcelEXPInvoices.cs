/*
 * Holds one export invoice row with port, shipping bill and rate fields. ExportType is a string
 * here, while AdjustedInvoiceData holds an int ExportType, so moving values between them needs a
 * conversion.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class ExcelEXPInvoices
    {
        public string ExportType { get; set; }    
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PortCode { get; set; }
        public string ShippingBillNo { get; set; }
        public string ShippingBillDate { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
    }
}
