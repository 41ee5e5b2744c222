/*
 * Bundles a Zithara POS-transaction call: the request body, authorization and key values, and the
 * endpoint URL, each a data member so it travels when serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [System.Serializable()]
    [DataContract]
    public class ZitharaAPIInformation
    {
        [DataMember]
        public ZitharaPOSTransactionRequest ZitharaAPIRequest { get; set; }
        [DataMember]
        public string ZitharaAuthorizationValue { get; set; }
        [DataMember]
        public string ZitharaKeyValue { get; set; }
        [DataMember]
        public string ZitharaPOSTransactionAPIUrl { get; set; }

    }
}
