/*
 * Shapes for a payment push request and its callback metadata, all plain auto-properties. Amount
 * is a decimal while the short code is an int, and every other request field is text.
 */
using System;
using System.Collections.Generic;

namespace Focus.Pos.BusinessObjects
{
    public class MPesaPaymentServiceRequest
    {
        public Decimal Amount { get; set; }
        public int BusinessShortCode { get; set; }
        public String PartyA { get; set; }
        public String PartyB { get; set; }
        public String PhoneNumber { get; set; }
        public String TransactionType { get; set; }
        public String Timestamp { get; set; }
        public String AccountReference { get; set; }
        public String TransactionDesc { get; set; }
        public String Password { get; set; }
        public string CallBackURL { get; set; }
    }

    /// <summary>
    /// Declares no members.
    /// </summary>
    public class MPesaPaymentServiceStackCallBack
    {
    }

    public class MPesaPaymentServiceCallBackMetadata
    {
        /// <summary>
        /// Entries are found by Name, and because Value is a string, numeric entries must be parsed
        /// by the reader.
        /// </summary>
        public List<MPesaPaymentServiceNameValuePair> Item { get; set; }
    }

    public class MPesaPaymentServiceNameValuePair
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

}
