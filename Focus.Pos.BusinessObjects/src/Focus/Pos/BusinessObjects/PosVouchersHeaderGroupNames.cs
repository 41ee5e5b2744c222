/*
 * Fixed text labels for payment groups, one per payment kind from cash to Sodexo. Being const,
 * each string is copied into every assembly that uses it at compile time, so a changed value
 * reaches that assembly only once it is rebuilt.
 */
namespace Focus.Pos.BusinessObjects
{
    public static class PosVouchersHeaderGroupNames
    {
        public const string CNCashGroupName = "Cash";
        public const string CNCreditCardGroupName = "Credit card";
        public const string CNDebitCardGroupName = "Debit card";
        public const string CNChequeGroupName = "Cheque";
        public const string CNGiftVoucherGroupName = "Gift voucher";
        public const string CNCreditnoteGroupName = "Credit note";
        public const string CNMemberpointsGroupName = "Member points";
        public const string CNDiscountvoucherGroupName = "Discount voucher";
        public const string CNCreditsaleGroupName = "Credit Sale";
        public const string CNEPaymentGroupName = "E-Payment";
        public const string CNTopupGroupName = "Top up";
        public const string CNWalletGroupName = "Wallet";
        public const string CNSodexoGroupName = "Sodexo";
    }
}
