/*
 * Adds an otp to FroogalAPIRequest, kept as a string so leading zeros survive.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class FroogalVerifyOTPAPIRequest : FroogalAPIRequest
    {
        [DataMember]
        public string otp { set; get; }
    }
}
