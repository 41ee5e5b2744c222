namespace Focus.Transactions.DataStructs
{
    public partial class TransactionPrintCommon
    {
        /// <summary>
        /// The POS voucher-specific fields as GetVoucherSpecificFields lists them: the main
        /// product, the modifiers, the alias (the product in the alternate language) and the
        /// product category.
        /// </summary>
        public enum VoucherSpecificFields
        {
            ModificationName = 0,
            ModifierName = 1,
            ModificationLanguageName = 2,
            ProductFilter = 3
        }

        /// <summary>
        /// The bill-wise reference fields a voucher prints. No source gives their ids: the fields
        /// printed as lists come first (up to InvoiceReference, as the print joins them), the
        /// narration keeps GetReferenceFields' 10, the amounts follow.
        /// </summary>
        public enum ReferenceFields
        {
            InvoiceName = 0,
            InvoiceNo = 1,
            InvoiceDueDate = 2,
            ChequeNo = 3,
            InvoiceReference = 4,
            InvoiceAmount = 5,
            InvoiceReceived = 6,
            InvoiceOutstanding = 7,
            InvoiceDiscount = 8,
            NewReferenceAmount = 9,
            TransactionNarration = 10,
            PDCNo = 11,
            ReferenceBasedOnTotalInvcAmt = 12,
            InvoiceAmountInForeignCurrency = 13,
            InvoiceReceivedInForeignCurrency = 14,
            InvoiceDiscountInForeignCurrency = 15
        }
    }
}
