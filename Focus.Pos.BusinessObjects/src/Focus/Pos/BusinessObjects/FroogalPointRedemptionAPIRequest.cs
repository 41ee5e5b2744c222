/*
 * Adds a cart, the date and time as strings, and a decimal points amount to FroogalAPIRequest.
 * Nothing here formats the date or time text, so the caller chooses its format.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class FroogalPointRedemptionAPIRequest : FroogalAPIRequest
    {
        [DataMember]
        public FroogalAPICart cart { set; get; }
        [DataMember]
        public string date { set; get; }
        [DataMember]
        public string time { set; get; }
        [DataMember]
        public decimal loyaltyPointsToRedeem { set; get; }
    }
}
