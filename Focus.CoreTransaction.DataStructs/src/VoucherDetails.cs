using System;
using System.Collections.Generic;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// The takings of one kind on a day-end (the array's index is its EODCalculationType): the voucher type and
    /// account they are counted from, their amount and number of vouchers, and the change given per currency.
    /// </summary>
    [Serializable]
    public class VoucherDetails
    {
        public int VoucherType { get; set; }
        public int Account { get; set; }
        public decimal Amount { get; set; }
        public int VoucherCount { get; set; }
        public List<CurrencyWiseStruct> lstCurrencyWiseStruct { get; set; }
    }
}
