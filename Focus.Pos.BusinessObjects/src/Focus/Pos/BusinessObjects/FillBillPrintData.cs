/*
 * Holds outlet, counter and account details as serializable data contracts. FillBillPrintData
 * holds the outlet's identity and address lines plus the counter, and keeps a list of
 * AccountDetails entries; AccountDetails holds one account's contact, delivery, credit and tax
 * fields. Both types are passive: nothing is computed, validated or looked up, so every value is
 * whatever the filling code sets.
 */
using ResPOS.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class FillBillPrintData
    {
        /// <summary>
        /// Backing fields are hidden from the debugger's variable view, and the public properties
        /// below expose each one unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _outletId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _outletName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _outletAddress1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _outletAddress2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _outletCity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _outletState;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _outletCountry;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _outletPostalCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _outletPhoneNo;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _counterId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _counterName;

        [DataMember]
        public int OutletId
        {
            get { return _outletId; }
            set { _outletId = value; }
        }

        [DataMember]
        public string OutletName
        {
            get { return _outletName; }
            set { _outletName = value; }
        }

        /// <summary>
        /// Unlike its neighbours, OutletCode is an auto-property with no declared backing field,
        /// but it serializes the same way they do.
        /// </summary>
        [DataMember]
        public string OutletCode { get; set; }

        [DataMember]
        public string OutletAddress1
        {
            get { return _outletAddress1; }
            set { _outletAddress1 = value; }
        }

        [DataMember]
        public string OutletAddress2
        {
            get { return _outletAddress2; }
            set { _outletAddress2 = value; }
        }

        [DataMember]
        public string OutletCity
        {
            get { return _outletCity; }
            set { _outletCity = value; }
        }

        [DataMember]
        public string OutletState
        {
            get { return _outletState; }
            set { _outletState = value; }
        }

        [DataMember]
        public string OutletCountry
        {
            get { return _outletCountry; }
            set { _outletCountry = value; }
        }

        [DataMember]
        public string OutletPostalCode
        {
            get { return _outletPostalCode; }
            set { _outletPostalCode = value; }
        }

        [DataMember]
        public string OutletPhoneNo
        {
            get { return _outletPhoneNo; }
            set { _outletPhoneNo = value; }
        }

        [DataMember]
        public int CounterId
        {
            get { return _counterId; }
            set { _counterId = value; }
        }

        [DataMember]
        public string CounterName
        {
            get { return _counterName; }
            set { _counterName = value; }
        }

        /// <summary>
        /// This list is null unless assigned, so code reading it must handle null as well as an
        /// empty list.
        /// </summary>
        [DataMember]
        public List<AccountDetails> AccountDetails { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AccountDetails
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string Pin { get; set; }

        [DataMember]
        public string DeliveryAddress { get; set; }

        [DataMember]
        public string DeliveryCity { get; set; }

        [DataMember]
        public string DeliveryPin { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string TelephoneNo { get; set; }

        [DataMember]
        public string FaxNo { get; set; }

        /// <summary>
        /// The credit figures are independent stored values. CreditLimitBalance is not derived here
        /// from CreditLimit and CreditPending, so keeping them consistent falls to whoever fills
        /// them.
        /// </summary>
        [DataMember]
        public decimal CreditLimit { get; set; }

        [DataMember]
        public decimal CreditPending { get; set; }

        [DataMember]
        public decimal CreditLimitBalance { get; set; }

        [DataMember]
        public decimal CreditSaleValue { get; set; }

        [DataMember]
        public decimal CreditSaleAdjusted { get; set; }

        /// <summary>
        /// Closed is false when it is never set or when it is absent from the serialized data.
        /// </summary>
        [DataMember]
        public bool Closed { get; set; }
        
        /// <summary>
        /// GSTIN and GSTStateId are only stored, with no format or range check.
        /// </summary>
        [DataMember]
        public string GSTIN { get; set; }
        
        [DataMember]
        public int GSTStateId { get; set; }

        /// <summary>
        /// MemberId has no [DataMember], and under [DataContract] only marked members are
        /// serialized. A MemberId set on one side therefore does not travel through
        /// DataContractSerializer and arrives as 0.
        /// </summary>
        public int MemberId { get; set; }
    }
}
