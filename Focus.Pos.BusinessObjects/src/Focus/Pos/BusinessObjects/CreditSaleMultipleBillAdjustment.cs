/*
 * Pairs a credit note transaction id with an amount; CreditSaleHeader carries a list of these.
 */
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract()]
    public class CreditSaleMultipleBillAdjustment
    {
        [DataMember()]
        public long CrNoteTransId { get; set; }
        [DataMember()]
        public decimal Amount { get; set; }
    }
}
