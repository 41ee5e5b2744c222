using System;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// The card takings of a day for one card (type and name): the amount the bills give, the
    /// amount counted at day end and their difference, with the accounts they post to.
    /// </summary>
    [Serializable]
    public class CardWiseAmount
    {
        public int MasterId { get; set; }
        public string CardType { get; set; }
        public string CardName { get; set; }
        public decimal CardAmount { get; set; }
        public decimal Amount { get; set; }
        public decimal DiffAmount { get; set; }
        public int BankAccId { get; set; }
        public int EodDiffAccId { get; set; }
    }
}
