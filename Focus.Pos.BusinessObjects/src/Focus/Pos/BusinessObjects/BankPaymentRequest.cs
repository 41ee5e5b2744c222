/*
 * Plain request and response shapes for two external payment services. The first is a status query
 * and its reply. The region below holds authorize and inquiry exchanges whose responses pair a
 * message object with a numeric Code and a Text. None of the classes has attributes or logic, so a
 * name-based serializer reads and writes these exact property names and casing.
 */
using System.Collections.Generic;

namespace Focus.Pos.BusinessObjects
{
    public class PineLabsGetStatusRequest
    {
        public int MerchantID { set; get; }
        public string SecurityToken { set; get; }
        public string IMEI { set; get; }
        public string UserID { set; get; }
        public string MerchantStorePosCode { set; get; }
        public int PlutusTransactionReferenceID { set; get; }
        public string TransactionNumber { set; get; }
        public TagValuePair[] AdditionalInfo { set; get; }
    }

    public class PineLabsResponse
    {
        public int ResponseCode { set; get; }
        public string ResponseMessage { set; get; }
        public int PlutusTransactionReferenceID { set; get; }
        public TagValuePair[] AdditionalInfo { set; get; }
        public TagValuePair[] TransactionData { set; get; }
    }

    /// <summary>
    /// Tag and Value are typed object, so a consumer must check or convert the runtime type of
    /// whatever a deserializer puts there before using it.
    /// </summary>
    public class TagValuePair
    {
        public object Tag { set; get; }
        public object Value { set; get; }
    }
    # region STC Payment Models

    public class DirectPaymentAuthorizeRequest
    {
        public DirectPaymentAuthorizeRequestMessage DirectPaymentAuthorizeRequestMessage { get; set; }
    }
    public class DirectPaymentAuthorizeResponse
    {
        /// <summary>
        /// Code and Text sit beside the message, so a reply can report a status even when
        /// DirectPaymentAuthorizeResponseMessage is null.
        /// </summary>
        public DirectPaymentAuthorizeResponseMessage DirectPaymentAuthorizeResponseMessage { get; set; }
        public int Code { get; set; }
        public string Text { get; set; }
    }
    public class DirectPaymentAuthorizeResponseMessage
    {
        public string OtpReference { get; set; }
        public string STCPayPmtReference { get; set; }
        public int ExpiryDuration { get; set; }
    }

    public class PaymentInquiryRequest
    {
        public PaymentInquiryRequestMessage PaymentInquiryRequestMessage { get; set; }
    }
    public class PaymentInquiryRequestMessage
    {
        public string RefNum { get; set; }
    }

    public class PaymentInquiryResponse
    {
        public PaymentInquiryResponseMessage PaymentInquiryResponseMessage { get; set; }
        public int Code { get; set; }
        public string Text { get; set; }
    }
    public class PaymentInquiryResponseMessage
    {
        public List<TransactionList> TransactionList { get; set; }
    }

    #endregion
}
