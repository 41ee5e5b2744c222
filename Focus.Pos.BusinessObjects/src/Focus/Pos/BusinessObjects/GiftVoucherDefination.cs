/*
 * Holds a gift voucher definition as a serializable data contract: identity, currency,
 * denomination, series and validity settings. Several properties expose fields under different
 * names, and the serialized member names follow the properties, not the fields. No value is
 * checked or derived, so the class only stores what callers set.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class GiftVoucherDefination
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int currencyCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string currencyName;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string stratSerise;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal denomination;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool internalGen;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool validity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string delids;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime validtill;

        [DataMember]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// VoucherName and VoucherCode wrap the fields name and code, and DataContractSerializer
        /// writes them under the property names VoucherName and VoucherCode.
        /// </summary>
        [DataMember]
        public string VoucherName
        {
            get { return name; }
            set { name = value; }
        }

        [DataMember]
        public string VoucherCode
        {
            get { return code; }
            set { code = value; }
        }

        /// <summary>
        /// CurrencyName and CurrencyCode are stored separately, and nothing keeps them matching.
        /// </summary>
        [DataMember]
        public string CurrencyName
        {
            get { return currencyName; }
            set { currencyName = value; }
        }
        [DataMember]
        public int CurrencyCode
        {
            get { return currencyCode; }
            set { currencyCode = value; }
        }
        [DataMember]
        public decimal Denomination
        {
            get { return denomination; }
            set { denomination = value; }
        }

        /// <summary>
        /// Internal wraps internalGen and ValidityApplicable wraps validity, so the property and
        /// field names differ.
        /// </summary>
        [DataMember]
        public bool Internal
        {
            get { return internalGen; }
            set { internalGen = value; }
        }

        [DataMember]
        public bool ValidityApplicable
        {
            get { return validity; }
            set { validity = value; }
        }

        /// <summary>
        /// StartingSerise and LastEndingSeries are free strings, and no ordering between them is
        /// enforced.
        /// </summary>
        [DataMember]
        public string StartingSerise
        {
            get { return stratSerise; }
            set { stratSerise = value; }
        }

        [DataMember]
        public string LastEndingSeries { get; set; }

        /// <summary>
        /// DeleteIDs is a single string, and nothing here parses or splits it into separate ids.
        /// </summary>
        [DataMember]
        public string DeleteIDs
        {
            get { return delids; }
            set { delids = value; }
        }
        /// <summary>
        /// ValidTill defaults to DateTime.MinValue when it is never set, and it is kept whether or
        /// not ValidityApplicable is true.
        /// </summary>
        [DataMember]
        public DateTime ValidTill
        {
            get { return validtill; }
            set { validtill = value; }
        }

        [DataMember]
        public VoucherValidityType ValidityType { get; set; }

        /// <summary>
        /// This is a short, so it holds at most 32767, and zero or negative values are not
        /// rejected.
        /// </summary>
        [DataMember]
        public short ValidityMonthFromSale { get; set; }
    }
}
