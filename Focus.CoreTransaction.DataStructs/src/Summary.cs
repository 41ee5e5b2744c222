using System;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A card's (or payment type's) line of the day-end summary: the amounts as counted and as reported and their
    /// difference (as shown), the bank account and difference account, the card master and charges.
    /// </summary>
    [Serializable]
    public class Summary
    {
        public int EodDiffAcc { get; set; }
        public string Type { get; set; }
        public string ActualAmount { get; set; }
        public string ReportedAmount { get; set; }
        public string DiffAmount { get; set; }
        public int BankAccId { get; set; }
        public int MasterId { get; set; }
        public string CardCharges { get; set; }
        public string CardType { get; set; }
        public int VoucherCount { get; set; }
    }
}
