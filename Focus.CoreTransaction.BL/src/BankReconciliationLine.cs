namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// One voucher line of the reconciled account as BankReconciliation reads it: the account's
    /// signed amount (below 0 a debit, as the account balances are kept), its cheque number and
    /// its clearance date (0 while pending).
    /// </summary>
    public class BankReconciliationLine
    {
        public long TransactionId { get; set; }
        public int BodyId { get; set; }
        public int YearId { get; set; }
        public int Date { get; set; }
        public string VoucherNo { get; set; }
        public int VoucherType { get; set; }
        public string VoucherTypeName { get; set; }
        public int AccountId { get; set; }
        public string AccountName { get; set; }
        public string BookName { get; set; }
        public string ChequeNo { get; set; }
        public decimal Amount { get; set; }
        public int ClearanceDate { get; set; }
        public string BRSUser { get; set; }

        public decimal Debit { get { return Amount < 0 ? -Amount : 0; } }
        public decimal Credit { get { return Amount > 0 ? Amount : 0; } }
    }
}
