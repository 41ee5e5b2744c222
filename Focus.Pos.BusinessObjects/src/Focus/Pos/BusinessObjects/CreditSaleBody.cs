/*
 * Holds one adjustment line of a credit sale: the header transaction it belongs to, the adjusting
 * transaction and voucher number, the amount, and a short AdjustedFrom code whose values are set
 * by the code that fills it.
 */
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract()]
    public class CreditSaleBody
    {
        [DataMember()]
        public long CrSaleHeaderTransId { get; set; }

        [DataMember()]
        public long CrAdjTransId { get; set; }

        [DataMember()]
        public string CrAdjVoucherNo { get; set; }

        [DataMember()]
        public decimal Amount { get; set; }

        [DataMember()]
        public short AdjustedFrom { get; set; }
    }
}
