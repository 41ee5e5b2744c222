/*
 * Describes which payment modes the bill settlement screen offers and the option lists behind
 * them, as one serializable object with no logic. The boolean flags and the detail lists are
 * stored side by side with nothing linking them. A flag can therefore be true while its list is
 * null, so each list needs a null check of its own.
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
    public class BillSettlementScreenFields
    {
        [DataMember]
        public int OutletId { get; set; }
        [DataMember]
        public int DiscountVoucherValidTo { get; set; }

        #region BillSettlementScreenFields
        /// <summary>
        /// Bill settlement screen fields defaul value will be false
        /// </summary>
        [DataMember]
        public bool Currency { get; set; }
        [DataMember]
        public bool Denominations { get; set; }
        [DataMember]
        public bool CreditCard { get; set; }
        [DataMember]
        public bool DebitCard { get; set; }
        [DataMember]
        public bool EPayment { get; set; }
        [DataMember]
        public bool DiscountVoucher { get; set; }
        [DataMember]
        public List<CurrencyDetails> CurrencyDets { get; set; }
        [DataMember]
        public List<IdNamePairPos> CreditCardDets { get; set; }
        [DataMember]
        public List<IdNamePairPos> DebitCardDets { get; set; }
        [DataMember]
        public List<IdNamePairPos> DiscVoucherDets { get; set; }

        /// <summary>
        /// The data contract name comes from the property name, spelling included. Renaming
        /// EPaymentdDets changes the serialized element and stops peers that still use the old name
        /// from filling it.
        /// </summary>
        [DataMember]
        public List<IdNamePairPos> EPaymentdDets { get; set; }

        /// <summary>
        /// The value is stored as sent. Nothing here sets it when other members change, so the
        /// sender alone decides when it is true.
        /// </summary>
        [DataMember]
        public bool IsAddedOrModifiedData { get; set; }

        /// <summary>
        /// This is kept as a long with no conversion here, so compare it only against values
        /// written by the same code.
        /// </summary>
        [DataMember]
        public long ModifiedDate { get; set; }
        [DataMember]
        public TransactionInfo CheckUniqueSeries { get; set; }
        #endregion

        #region Integration
        /// <summary>
        /// To check the Payment Integration is enabled or not
        /// </summary>
        [DataMember]
        public bool PaymentIntegrationEnabled { get; set; }
        #endregion
    }
}
