/*
 * Pairs one credit note transaction number with the POS sale voucher numbers adjusted against it,
 * as a serializable data contract.
 */
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract()]
    public class CreditSaleAdjustedPOSVouchers
    {
        [DataMember()]
        public long AdjustedCrNoteTransNo { get; set; }

        [DataMember()]
        public string[] AdjustedPOSSaleVoucherNo { get; set; }
    }
}
