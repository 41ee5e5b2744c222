/*
 * Holds one currency line of a settlement: its identity, exchange rates, rounding settings, the
 * entered amount and its cash denominations. The class extends NotifyPropertyChangedBase, but only
 * the Amount setter calls OnPropertyChanged. A bound view therefore hears about amount edits as
 * they happen, while changes to every other member pass silently until the view reads them again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "WCF Service.")]
    [Serializable]
    [DataContract]
    public class CurrencyDetails : NotifyPropertyChangedBase
    {
        [DataMember]
        public long HeaderId { get; set; }
        /// <summary>
        /// The explicit backing fields are hidden from the debugger so only the properties appear.
        /// Apart from Amount, their setters store values unchecked and send no notification.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _SerialNo;
        [DataMember]
        public int SerialNo { get { return _SerialNo; } set { _SerialNo = value; } }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _CurrencyId;
        [DataMember]
        public int CurrencyId { get { return _CurrencyId; } set { _CurrencyId = value; } }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _CurrencyName;
        [DataMember]
        public string CurrencyName { get { return _CurrencyName; } set { _CurrencyName = value; } }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _CurrencyCode;
        [DataMember]
        public string CurrencyCode { get { return _CurrencyCode; } set { _CurrencyCode = value; } }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _CurrencySymbol;
        [DataMember]
        public string CurrencySymbol { get { return _CurrencySymbol; } set { _CurrencySymbol = value; } }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal _LocalCurrencyExchangeRate;
        /// <summary>
        /// The rate and the IsLocCurExchRateExists flag are stored separately, and nothing here
        /// keeps them consistent. A rate of zero on its own cannot show which case applies.
        /// </summary>
        [DataMember]
        public decimal LocalCurrencyExchangeRate { get { return _LocalCurrencyExchangeRate; } set { _LocalCurrencyExchangeRate = value; } }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _IsBaseCurrency;
        [DataMember]
        public bool IsBaseCurrency { get { return _IsBaseCurrency; } set { _IsBaseCurrency = value; } }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal _Amount;
        [DataMember]
        public decimal Amount
        {
            get { return _Amount; }
            // The string must match the property name, so renaming Amount without changing it
            // leaves listeners waiting on a name that never changes. The setter also runs when a
            // data contract serializer fills Amount, so OnPropertyChanged is called during
            // deserialization as well.
            set { _Amount = value; OnPropertyChanged("Amount"); }
        }
        [DataMember]
        public List<CashDenomination> CashDenomination { get; set; }
        [DataMember]
        public bool IsLocCurExchRateExists { get; set; }
        [DataMember]
        public int NoOfDecimals { get; set; }
        /// <summary>
        /// The company default rate and its flag are stored apart, just like the local rate above.
        /// </summary>
        [DataMember]
        public decimal CompDefCurExceRate { get; set; }
        [DataMember]
        public bool IsCompDefCurExchRateExists { get; set; }
        [DataMember]
        public decimal GeneralRoundOff { get; set; }
        /// <summary>
        /// A short selector whose values this code does not define. It is stored and passed on
        /// unchanged alongside GeneralRoundOff.
        /// </summary>
        [DataMember]
        public short RoundOffType { get; set; }
    }
}
