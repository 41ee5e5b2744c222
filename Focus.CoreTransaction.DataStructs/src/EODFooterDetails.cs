using System;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A voucher footer field's total over the day.
    /// </summary>
    [Serializable]
    public class EODFooterDetails
    {
        public string FooterFieldName { get; set; }
        public decimal Amount { get; set; }
    }
}
