namespace NorvaRa.Controllers
{
    /// <summary>
    /// The GST fixed kinds that the credit/debit-note tax rows compare with (no source holds them).
    /// </summary>
    public static class CGSTAppConstants
    {
        /// <summary>
        /// Where an adjusted invoice's business type is read from (GetCNDNAdjustedInvoiceData's
        /// iBTFrom). No source gives the numbers: numbered in order.
        /// </summary>
        public enum ClassType
        {
            Export,
            Pos
        }

        /// <summary>
        /// A voucher type's kind: sales 1 and purchase 2 as BL_General.GetTypeOfVoucher answers them
        /// (105's Vouchertype); no source gives DebitNote, numbered on (3).
        /// </summary>
        public enum Transaction
        {
            Sales = 1,
            Purchase = 2,
            DebitNote = 3
        }
    }
}
