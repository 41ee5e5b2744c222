/*
 * Request and response bodies for the EWard loyalty API, shaped for Json.NET: bill settlement
 * sends a customer and a transaction with items, payments, taxes and charges; a customer check
 * returns details, rewards and redeemable points; a points redemption sends an OTP with a
 * transaction holding flat totals and returns the points' value. Lower-case class and property
 * names mirror the JSON keys, which Json.NET writes as declared unless a naming policy is set, so
 * renaming one changes the wire format. EWardIntegrationInfo gathers the POS-side inputs for these
 * calls.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
    public class EWardBillSettlementAPIRequest
    {              
        /// <summary>
        /// merchant_id and customer_key appear both here and inside customer; each copy is a
        /// separate field and must be filled on its own.
        /// </summary>
        public customer customer { get; set; }
        public billsettlementtransaction transaction { get; set; }
        public string merchant_id { get; set; }
        public string customer_key { get; set; }
    }
    public class customer
    {
        public string merchant_id { get; set; }
        public string customer_key { get; set; }
        public string name { get; set; }
        public long mobile { get; set; }
        public string email { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        /// <summary>
        /// Json.NET builds DateFormatConverter with the pattern yyyy-MM-dd, so this field's wire
        /// format comes from that converter rather than the default DateTime form.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(DateFormatConverter), "yyyy-MM-dd")]
        public DateTime dob { get; set; }
        [Newtonsoft.Json.JsonConverter(typeof(DateFormatConverter), "yyyy-MM-dd")]
        public DateTime doa { get; set; }
        public string gender { get; set; }
        public long referral { get; set; }
    }
    public class transaction
    {
        public string id { get; set; }
        public string number { get; set; }
        public string type { get; set; }
        /// <summary>
        /// Amounts are float, which keeps about seven significant digits: 123456.78 is stored as
        /// 123456.78125, so large bills can carry small rounding into the JSON.
        /// </summary>
        public float gross_amount { get; set; }
        public float net_amount { get; set; }
        public float amount { get; set; }
        public float discount { get; set; }
        public string payment_type { get; set; }
        /// <summary>
        /// Same converter with a date-and-time pattern, unlike the date-only dob and doa.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(DateFormatConverter), "yyyy-MM-dd HH:mm:ss")]
        public DateTime order_time { get; set; }
        public string online_bill_source { get; set; }
        public items[] items { get; set; }
        public redemption redemption { get; set; }
        /// <summary>
        /// Channel, server, services, section and table are arrays of single-name objects, so each
        /// serializes as a list of entries holding only a name.
        /// </summary>
        public channel[] channel { get; set; }      
        public server[] server { get; set; }
        public services[] services { get; set; }
        public section[] section { get; set; }
        public table[] table { get; set; }
        public Payment[] payment_details { get; set; }
        public int pax { get; set; }
        //------------------- Exchange/Return Bills-------------
        public items[] return_items { get; set; }
        public byte return_bill { get; set; }
        public float return_gross_amount { get; set; }
        public float return_net_amount { get; set; }
        public float return_amount { get; set; }
        public float return_discount { get; set; }
        public long new_transaction_id { get; set; }
        public string bill_number { get; set; }
        public string BILL_GUID { get; set; }

    }
    /// <summary>
    /// Settlement form adds itemised taxes and charges arrays.
    /// </summary>
    public class billsettlementtransaction : transaction
    {
        public taxes[] taxes { get; set; }
        public charges[] charges { get; set; }   
    }
    /// <summary>
    /// Redemption form declares taxes and charges as single float totals instead; the two
    /// subclasses share these names but not their types, so moving data between them needs a
    /// conversion.
    /// </summary>
    public class otpredemptiontransaction : transaction
    {
        public float item_subtotal { get; set; }
        public float taxes { get; set; }
        public float charges { get; set; }
    }
    /// <summary>
    /// Carries both quantity and qty as separate ints, and amount as a string beside the float rate
    /// and subtotal; nothing here keeps quantity and qty in step.
    /// </summary>
    public class items
    {
        public string name { get; set; }
        public int id { get; set; }
        public float rate { get; set; }
        public int quantity { get; set; }
        public float subtotal { get; set; }
        public string category { get; set; }
        public string item_code { get; set; }
        public int qty { get; set; }
        public string amount { get; set; }
        public string description { get; set; }
        public float discount { get; set; }
        public float value { get; set; }
    }
    public class taxes
    {
        public string name { get; set; }
        public float amount { get; set; }
    }
    public class charges
    {
        public string name { get; set; }
        public float amount { get; set; }
    }
    public class redemption
    {
        /// <summary>
        /// An int, so only whole redeemed amounts can be sent.
        /// </summary>
        public int  redeemed_amount { get; set; }
        public string reward_id { get; set; }
    }
    public class channel
    {
        public string name { get; set; }
    }
    public class server
    {
        public string name { get; set; }
    }
    public class services
    {
        public string name { get; set; }
    }
    public class section
    {
        public string name { get; set; }
    }
    public class table
    {
        public string name { get; set; }
    }
    public class Payment
    {
        public string mode { get; set; }
        /// <summary>
        /// Decimal, unlike the float amounts on the transaction.
        /// </summary>
        public decimal value { get; set; }
    }    
    public class EWardCustomerCheckAPIRequest
    {       
        public string customer_key { get; set; }       
        public string merchant_id { get; set; }
        /// <summary>
        /// The customer check takes the mobile number as a string, while customer, details and the
        /// redeem request hold it as a long.
        /// </summary>
        public string customer_mobile { get; set; }
        public float bill_amount { get; set; }
    }
    public class EWardCustomerCheckAPIResponse
    {
        public int status_code { get; set; }
        public response response { get; set; }
        public string message { get; set; }
    }
    public class response
    {
        public details details { get; set; }
        public rewards[] rewards { get; set; }
        public float redeemable_points { get; set; }
        public float redeemable_points_value { get; set; }
        public string message { get; set; }
    }
    public class details
    {
        public string name { get; set; }
        public long mobile { get; set; }
        public string email { get; set; }
        public string gender { get; set; }
        /// <summary>
        /// No converter is attached, so Json.NET's default date handling applies here, unlike
        /// customer.dob; anniversary_date is a plain string.
        /// </summary>
        public DateTime dob { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string address { get; set; }
        public string region { get; set; }
        public string pincode { get; set; }
        public string marital { get; set; }
        public string anniversary_date { get; set; }
        public int current_points { get; set; }
        public string customer_type { get; set; }
    }
    public class rewards
    {
        public int id { get; set; }
        public string name { get; set; }
        public string reward_code { get; set; }
    }
    /// <summary>
    /// Repeats id, number, type and the amounts both at top level and inside transaction; each copy
    /// is filled separately.
    /// </summary>
    public class EWardRedeemPointsAPIRequest
    {
        public string merchant_id { get; set; }
        public string merchant_email { get; set; }
        public string customer_key { get; set; }
        public int points { get; set; }
        public long customer_mobile { get; set; }
        public string id { get; set; }
        public string number { get; set; }
        public string type { get; set; }
        public float gross_amount { get; set; }
        public float net_amount { get; set; }
        public float amount { get; set; }
        /// <summary>
        /// otp and customer_mobile are numbers, so leading zeros are lost: an OTP entered as 0123
        /// is sent as 123.
        /// </summary>
        public int otp { get; set; }
        public otpredemptiontransaction transaction { get; set; }
    }
    public class EWardRedeemPointsAPIResponse
    {
        /// <summary>
        /// status_code and message sit beside response, which holds the points value, monetary
        /// value and authentication result.
        /// </summary>
        public int status_code { get; set; }
        public string message { get; set; }
        public EWardRedeemPointsResponse response { get; set; }
    }
    public class EWardRedeemPointsResponse
    {
        public float points_value { get; set; }
        public float points_monetary_value { get; set; }
        public bool authentication { get; set; }
        public string message { get; set; }
    }
    /// <summary>
    /// POS-side inputs for the EWard calls: bill amount, mobile, selected member, points to redeem,
    /// OTP and order time.
    /// </summary>
    public class EWardIntegrationInfo
    {
        public float BillAmount { get; set; }
        public long CustomerMobile { get; set; }
        public MemberRecord SelectedMember { get; set; }
        public int RedeemedPoint { get; set; }
        public int OTP { get; set; }
        public DateTime Orderedtime { get; set; }
    }
}
