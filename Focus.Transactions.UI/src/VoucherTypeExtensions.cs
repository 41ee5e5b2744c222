using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// What the voucher entry asks of a voucher type number.
    /// </summary>
    public static class VoucherTypeExtensions
    {
        /// <summary>
        /// The voucher types whose entry logs several services in one document (the "manage
        /// services" check): the credit note and the sales invoice. No source gives the list.
        /// </summary>
        public static bool IsMultiLog(this int iVoucherType)
        {
            return iVoucherType == (int)VoucherTypes.CNOTE || iVoucherType == (int)VoucherTypes.SalesInvoice;
        }
    }
}
