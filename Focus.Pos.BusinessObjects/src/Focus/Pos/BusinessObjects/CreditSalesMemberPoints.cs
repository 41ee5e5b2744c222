/*
 * Holds the figures used to compute member points on a credit sale: the POS sale and credit note
 * it links, the amount used for points and the resulting points, plus member, location and closed
 * state. Unlike CreditSaleHeader, the amounts here are double rather than decimal.
 */
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract()]
    public class CreditSalesMemberPoints
    {
        [DataMember()]
        public string PosSaleVoucherNo { get; set; }

        [DataMember()]
        public long PosSaleTransNo { get; set; }

        [DataMember()]
        public long CrNoteTransNo { get; set; }

        [DataMember()]
        public string CrNoteVoucherNo { get; set; }

        /// <summary>
        /// Because this is a double, copying a decimal amount from CreditSaleHeader needs an
        /// explicit cast and can lose exact decimal digits.
        /// </summary>
        [DataMember()]
        public double AmountForCalculatingPoints { get; set; }

        [DataMember()]
        public double AdjustedAmount { get; set; }

        [DataMember()]
        public double AmountToBePaid { get; set; }

        [DataMember()]
        public double CrSaleAmount { get; set; }

        [DataMember()]
        public double CalculatedPoints { get; set; }

        [DataMember()]
        public int CreatedBy { get; set; }

        [DataMember()]
        public int LocationId { get; set; }

        [DataMember()]
        public int MemberId { get; set; }

        /// <summary>
        /// ExpiryDate is an int, not a date type, so its encoding is set by whatever code fills it.
        /// </summary>
        [DataMember()]
        public int ExpiryDate { get; set; }

        [DataMember()]
        public bool IsClosed { get; set; }
    }
}
