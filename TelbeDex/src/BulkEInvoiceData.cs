/*
 * Holds one row of a bulk listing as settable auto-properties with no logic of its own: voucher
 * identity, customer and totals first, then acknowledgement, IRN and e-way bill result values.
 * Unset properties keep the language defaults: null for strings and 0 for numbers.
 */
namespace TelbeDex
{
    public class BulkEInvoiceData
    {
        public int VType { get; set; }
        public string VoucherNo { get; set; }
        /// <summary>
        /// Dates in this class are strings, not DateTime, so their format is whatever the code
        /// filling them writes; nothing here parses or checks them.
        /// </summary>
        public string VoucherDate { get; set; }
        public string VoucherName { get; set; }
        public int VoucherType { get; set; }
        /// <summary>
        /// Flag-like values such as Suspended and ServiceItemsOnly are int, not bool, and read 0
        /// when never set.
        /// </summary>
        public int Suspended { get; set; }
        public string CustomerName { get; set; }
        public string CustomerGSTIN { get; set; }
        /// <summary>
        /// Money amounts use decimal, so sums avoid binary rounding.
        /// </summary>
        public decimal TaxableValue { get; set; }
        public decimal Discount { get; set; }
        public decimal RoundOff { get; set; }
        public int HeaderId { get; set; }

        public string AckNo { get; set; }
        public string AckDt { get; set; }
        public string IRNNumber { get; set; }
        public string EWBNumber { get; set; }
        public int EWBDistance { get; set; }
        public string EWBGenDt { get; set; }
        public string EWBValiduptoDt { get; set; }
        public string EWBCancelDt { get; set; }
        public int TransactionType { get; set; }
        public string EINVCancelDt { get; set; }
        public string EINVReason { get; set; }
        public int TypeofTaxpayers { get; set; }
        /// <summary>
        /// iSupplyType (int) and SupplyType (string) are set separately; nothing here keeps them in
        /// step.
        /// </summary>
        public int iSupplyType { get; set; }
        public string SupplyType { get; set; }
        public int ExportMap { get; set; }
        public int ExportType { get; set; }
        public string BusinessType { get; set; }
        public int NNEType { get; set; }
        public int ServiceItemsOnly { get; set; }
    }
}
