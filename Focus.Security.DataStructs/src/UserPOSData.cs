/*
 * Holds a user's point-of-sale settings as a WCF data contract, nested inside UserData. No limit
 * is enforced here.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A user's point-of-sale limits: outlet, credit and return limits, discounts.
    /// </summary>
    [Serializable, DataContract]
    public class UserPOSData
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public short UserType { get; set; }

        [DataMember]
        public int OutletId { get; set; }

        /// <summary>
        /// The limits are decimals with no range check, so zero or negative values are stored as
        /// given.
        /// </summary>
        [DataMember]
        public decimal MaxCrTrans { get; set; }

        [DataMember]
        public decimal MaxRetTrans { get; set; }

        /// <summary>
        /// Each approval flag is separate from its limit, so a limit can be set with or without
        /// requiring approval.
        /// </summary>
        [DataMember]
        public bool MaxCrTransApprovalReq { get; set; }

        [DataMember]
        public bool MaxRetTransApprovalReq { get; set; }

        /// <summary>
        /// Percentage and amount are held side by side for both transaction and shift. This class
        /// does not decide which one applies when both are set.
        /// </summary>
        [DataMember]
        public decimal MaxDiscountPerTransPercentage { get; set; }

        [DataMember]
        public decimal MaxDiscountPerTransAmt { get; set; }

        [DataMember]
        public decimal MaxDiscountPerShiftPercentage { get; set; }

        [DataMember]
        public decimal MaxDiscountPerShiftAmt { get; set; }

        [DataMember]
        public decimal MaxShortagePerEOD { get; set; }

        [DataMember]
        public bool DiscountPerDay { get; set; }

        [DataMember]
        public bool DiscountPerShift { get; set; }

        [DataMember]
        public bool DiscountPerEOD { get; set; }

        [DataMember]
        public byte CutOffPrice { get; set; }

        [DataMember]
        public string AuthenticationCode { get; set; }
    }
}
