/*
 * Serializable settings bag for member point integration at an outlet. It holds a generic
 * key/value pair, the outlet, an enable flag, the chosen provider, and plain string URL, key and
 * credential properties grouped by a provider-name prefix. Every member is an auto-property with
 * no logic, so the code that fills the object must keep them consistent.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class PreferencesOutletMemberPointIntegrationTab
    {
        /// <summary>
        /// PrefKey and PrefValue form an untyped string pair next to the typed properties below;
        /// the class does not keep them in step.
        /// </summary>
        [DataMember]
        public string PrefKey { get; set; }
        [DataMember]
        public string PrefValue { get; set; }
        [DataMember]
        public int OutletId { get; set; }

        [DataMember]
        public bool MemberPointExternalIntegration { get; set; }

        /// <summary>
        /// Provider (an enum) and ProviderId (an int) are set independently; neither is derived
        /// from the other here.
        /// </summary>
        [DataMember]
        public MemberPointIntegrationProviders Provider { get; set; }

        [DataMember]
        public int ProviderId { get; set; }

        [DataMember]
        public string EWardMerchantId { get; set; }

        [DataMember]
        public string EWardMerchantEmail { get; set; }

        [DataMember]
        public string EWardAPIKey { get; set; }

        [DataMember]
        public string EWardCustomerKey { get; set; }

        [DataMember]
        public string EWardCustomerCheckAPIUrl { get; set; }

        [DataMember]
        public string EWardRedeemOTPRequestAPIUrl { get; set; }

        [DataMember]
        public string EWardRedeemOPTVerifyAPIUrl { get; set; }

        [DataMember]
        public string EWardBillSettlementAPIUrl { get; set; }

        [DataMember]
        public string EWardSaleReturnAPIUrl { get; set; }

        [DataMember]
        public string ZitharaCustomerPointURL { get; set; }

        [DataMember]
        public string ZitharaRedeemablePointURL { get; set; }

        [DataMember]
        public string ZitharaPOSTransactionURL { get; set; }

        [DataMember]
        public string ZitharaAuthorizationValue { get; set; }

        [DataMember]
        public string ZitharaKeyValue { get; set; }

        [DataMember]
        public string FroogalPointBalanceAPIUrl { get; set; }

        [DataMember]
        public string FroogalValidatePointAPIUrl { get; set; }

        [DataMember]
        public string FroogalPointRedemptionAPIUrl { get; set; }

        [DataMember]
        public string FroogalCancelRedemptionAPIUrl { get; set; }

        [DataMember]
        public string FroogalRequestOTPAPIUrl { get; set; }

        [DataMember]
        public string FroogalVerifyOTPAPIUrl { get; set; }

        /// <summary>
        /// Held as a string, unlike the int OutletId above, so any conversion happens outside this
        /// class.
        /// </summary>
        [DataMember]
        public string OutletIdToCopy { get; set; }

    }
}
