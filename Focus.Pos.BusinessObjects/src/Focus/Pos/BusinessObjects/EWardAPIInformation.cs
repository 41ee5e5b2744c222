/*
 * Bundles what EWard calls need: the bill-settlement request body, the API key, the settlement and
 * sale-return URLs, and a member point integration flag.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [System.Serializable()]
    [DataContract]
    public class EWardAPIInformation
    {
        [DataMember]
        public EWardBillSettlementAPIRequest APIRequest { get; set; }
        [DataMember]
        public string EWardAPIKey { get; set; }
        [DataMember]
        public string EWardBillSettlementAPIUrl { get; set; }
        [DataMember]
        public bool MemberPointIntegration { get; set; }
        [DataMember]
        public string EWardSaleReturnAPIUrl { get; set; }

    }
}
