/*
 * Describes one cash payment entry: the amount tendered in a chosen currency, the amount to pay,
 * exchange rates, scheme discount and an optional list of denominations. Most members are plain
 * properties over private fields hidden from the debugger, and their getters and setters add no
 * checks or conversions. Only members marked DataMember take part in data-contract serialization.
 * ForeignExchangeLossOrGain and Prompts are not marked, so they are dropped when the object
 * crosses that boundary and must be set again on the other side.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class CashDetails
    {
        [DataMember]
        public long BodyId { get; set; }

        /// <summary>
        /// Same long type as PaymentHeader.Id, and PaymentHeader owns a CashPaidDetails list of
        /// these entries.
        /// </summary>
        [DataMember]
        public long PaymentHeaderId { get; set; }

        /// <summary>
        /// Hidden from the debugger so only the property shows. The 0 initializer equals the
        /// decimal default, and DataContractSerializer does not run initializers when
        /// deserializing.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _LocalCurExchRate = 0;

        [DataMember]
        public decimal LocalCurExchRate
        {
            get
            {
                return _LocalCurExchRate;
            }
            set
            {
                _LocalCurExchRate = value;
            }
        }

        [DataMember]
        public decimal CompanyCurExchRate { get; set; }

        /// <summary>
        /// Starts null, so readers must handle a missing currency code on new objects.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _CurrencyCode = null;

        [DataMember]
        public string CurrencyCode
        {
            get
            {
                return _CurrencyCode;
            }
            set
            {
                _CurrencyCode = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _PaidCurrency;

        [DataMember]
        public decimal PaidCurrency
        {
            get
            {
                return _PaidCurrency;
            }
            set
            {
                _PaidCurrency = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _ActualAmountToPay;

        [DataMember]
        public decimal ActualAmountToPay
        {
            get
            {
                return _ActualAmountToPay;
            }
            set
            {
                _ActualAmountToPay = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _CashAmount;

        [DataMember]
        public decimal CashAmount
        {
            get
            {
                return _CashAmount;
            }
            set
            {
                _CashAmount = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _SchemeDiscount;

        [DataMember]
        public decimal SchemeDiscount
        {
            get
            {
                return _SchemeDiscount;
            }
            set
            {
                _SchemeDiscount = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _SelectedCurrencyId;

        [DataMember]
        public int SelectedCurrencyId
        {
            get
            {
                return _SelectedCurrencyId;
            }
            set
            {
                _SelectedCurrencyId = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _ForeignExchangeLossOrGain;

        /// <summary>
        /// Left out of the data contract, so a value set before data-contract serialization does
        /// not arrive on the other side.
        /// </summary>
        public decimal ForeignExchangeLossOrGain
        {
            get
            {
                return _ForeignExchangeLossOrGain;
            }
            set
            {
                _ForeignExchangeLossOrGain = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SchemesPrompt> _prompts;

        /// <summary>
        /// Also outside the data contract and never initialized, so it is null until a caller
        /// assigns a list.
        /// </summary>
        public List<SchemesPrompt> Prompts
        {
            get
            {
                return _prompts;
            }
            set
            {
                _prompts = value;
            }
        }

        /// <summary>
        /// Auto-property with no initializer, so it is null unless assigned or present in the
        /// incoming data.
        /// </summary>
        [DataMember]
        public List<CashDenomination> CashDenomination { get; set; }
    }
}
