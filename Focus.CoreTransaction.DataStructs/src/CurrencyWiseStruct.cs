using System;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// An amount in one currency (the change given at day-end, per currency).
    /// </summary>
    [Serializable]
    public class CurrencyWiseStruct
    {
        public int CurrencyId { get; set; }
        public string CurrencyName { get; set; }
        public decimal Amount { get; set; }
    }
}
