/*
 * Maps one voucher type to a return section. It carries flags for the e-way bill, GSTIN validation
 * and extra-field placement, plus counts.
 */
namespace TelbeDex
{
    public class VoucherMapping
    {
        public int iSId { get; set; }
        public string sRetrunName { get; set; }
        public string sSectionName { get; set; }
        public int iNatureOfDocument { get; set; }
        public int iVoucherType { get; set; }
        public string VName { get; set; }
        public bool bBTypeselection { get; set; }
        public bool bCreateExtrafieldsIndiffTab { get; set; }
        public bool bEWaybill { get; set; }
        public bool bValidateGSTIN { get; set; }

        /// <summary>
        /// iVMCount, iVType, iVoucherType and bBTypeselection share names and types with EInvoice,
        /// so they copy across directly.
        /// </summary>
        public int iVMCount { get; set; }

        public int iVType { get; set; }

        public bool IsExportType { get; set; }

        public bool bValidateGSTINfromVoucher { get; set; }

        /// <summary>
        /// iTransTypeFldDFCount is an int count that reads 0 when unset.
        /// </summary>
        public int iTransTypeFldDFCount { get; set; }
    }
}
