/*
 * Froogal loyalty data contracts: a base request with access token, store, customer and invoice
 * references, a point-balance request that adds nothing, and a validate-point request that adds
 * points to redeem and a cart. A single response type holds success, eligible points, whether OTP
 * verification is required, the redemption rate, an invoice discount and a status.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    #region common and order point balance

    [Serializable()]
    [DataContract]
    public class FroogalAPIRequest
    {
        [DataMember]
        public string accessToken { get; set; }
        [DataMember]
        public string storeId { get; set; }
        [DataMember]
        public string customerPhoneNumber { get; set; }
        [DataMember]
        public string customerName { get; set; }
        [DataMember]
        public string transactionReferenceId { get; set; }
        [DataMember]
        public string invoiceNumber { get; set; }
    }

    [Serializable()]
    [DataContract]
    public class FroogalAPIResponse
    {
        [DataMember]
        public bool success { get; set; }
        /// <summary>
        /// Points, redemption rate and invoice discount are decimals; invoiceDiscountType and
        /// status are plain strings.
        /// </summary>
        [DataMember]
        public decimal eligibleLoyaltyPoints { get; set; }
        [DataMember]
        public bool otpVerificationRequired { get; set; }
        [DataMember]
        public decimal loyaltyRedemptionRate { get; set; }
        [DataMember]
        public string message { get; set; }
        [DataMember]
        public decimal invoiceDiscount { get; set; }
        [DataMember]
        public string invoiceDiscountType { get; set; }
        [DataMember]
        public string status { get; set; }
    }

    /// <summary>
    /// Adds no members, so a balance request serializes exactly the base fields, which still travel
    /// because the base is a data contract too.
    /// </summary>
    [Serializable()]
    [DataContract]
    public class FroogalPointBalanceAPIRequest : FroogalAPIRequest
    {
    }

    #endregion

    #region validate point

    [Serializable()]
    [DataContract]
    public class FroogalValidatePointAPIRequest : FroogalAPIRequest
    {
        /// <summary>
        /// Points to redeem are decimal, so fractional points can be requested; cart holds a
        /// FroogalAPICart.
        /// </summary>
        [DataMember]
        public decimal loyaltyPointsToRedeem { get; set; }
        [DataMember]
        public FroogalAPICart cart { get; set; }
    }
    #endregion
}
