/*
 * Records how one bill was paid: the net and total paid amounts, the amount taken by each tender
 * with its detail list, round-off, change and scheme totals, member points, and integration and
 * Sodexo payments. Values are stored exactly as set, and no member computes a total from the
 * others. TotalPaidAmt, TotalChangeAmount and the tender amounts stay consistent only if the code
 * filling them keeps them so. SodexoAccountDetails is the type that SodexoAccountDets holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// The class is marked DataContract and its public properties are marked DataMember, so a data
    /// contract serializer writes their values.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "WCF Service.")]
    [Serializable]
    [DataContract]
    public class PaymentDetails
    {
        /// <summary>
        /// Explicit private fields back most of the properties. Data contract serialization names
        /// members after the properties, while the binary serialization that Serializable enables
        /// writes fields under their own names. Renaming a field therefore changes the binary form
        /// but not the data contract.
        /// </summary>
        private decimal netAmt;
        private decimal totalPaidAmt;
        private decimal cashPaid;
        private decimal creditCardPaid;
        private decimal debitCardPaid;
        private decimal chequePaid;
        private decimal giftVoucherPaid;
        private decimal creditNotePaid;
        private decimal pointsRedemptionPaid;
        private decimal discountVoucherPaid;
        private decimal totalRoundOff;
        private decimal totalChangeAmount;
        private decimal totalSchemeAmount;
        private int chequeAccount;
        /// <summary>
        /// Points are double while every payment amount is decimal. Any sum that mixes them needs
        /// an explicit conversion and can lose precision.
        /// </summary>
        private double pointsRedeemed;
        private double pointsBalance;
        private decimal preorderDeposit;
        
        /// <summary>
        /// With no access modifier these fields are private. CreditCardDet, DebitCardDet and GVDet
        /// return the field itself, so every caller shares and edits the same list instance.
        /// </summary>
        List<CardDetails> m_CreditCardDet;
        List<CardDetails> m_DebitCardDet;
        List<GiftVoucherForBillSettlement> m_GVDet;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<CustLineWise> _dummyBillFromBS;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _schemesAppliedText;
        List<DiscountVoucherReg> m_DiscountVoucherDet;
        /// <summary>
        /// NetAmt is stored apart from TotalPaidAmt. For example, NetAmt 100 with TotalPaidAmt 120
        /// leaves a difference of 20 that nothing here moves into TotalChangeAmount.
        /// </summary>
        [DataMember]
        public decimal NetAmt { get { return netAmt; } set { netAmt = value; } }
        [DataMember]
        public decimal TotalPaidAmt { get { return totalPaidAmt; } set { totalPaidAmt = value; } }
        [DataMember]
        public decimal CashPaid { get { return cashPaid; } set { cashPaid = value; } }
        private List<CashDetails> cashPaidDet;
        [DataMember]
        public List<CashDetails> CashPaidDet { get { return cashPaidDet; } set { cashPaidDet = value; } }
        [DataMember]
        public decimal CreditCardPaid { get { return creditCardPaid; } set { creditCardPaid = value; } }
        [DataMember]
        public decimal DebitCardPaid { get { return debitCardPaid; } set { debitCardPaid = value; } }
        [DataMember]
        public decimal ChequePaid { get { return chequePaid; } set { chequePaid = value; } }
        [DataMember]
        public decimal GiftVoucherPaid { get { return giftVoucherPaid; } set { giftVoucherPaid = value; } }
        [DataMember]
        public decimal GVAmt_MemberPoints { get; set; }
        /// <summary>
        /// The expanded getter and setter only read and write the field, with no check or
        /// notification.
        /// </summary>
        [DataMember]
        public decimal CreditNotePaid 
        { 
            get 
            { 
                return creditNotePaid; 
            } 
            set 
            {
                creditNotePaid = value; 
            } 
        }
        /// <summary>
        /// CreditNotePaidDetails holds CreditNoteDetails elements, while CreditNoteDetails further
        /// down holds CreditNote elements. They are separate lists, and nothing here keeps them in
        /// step.
        /// </summary>
        [DataMember]
        public List<CreditNoteDetails> CreditNotePaidDetails { get; set; }
        [DataMember]
        public decimal PointsRedemptionPaid { get { return pointsRedemptionPaid; } set { pointsRedemptionPaid = value; } }
        [DataMember]
        public decimal DiscountVoucherPaid { get { return discountVoucherPaid; } set { discountVoucherPaid = value; } }
        /// <summary>
        /// This is a decimal here but a bool in RefundSettlementDetails.CreditSalePaid, so the two
        /// same-named members cannot be copied across directly.
        /// </summary>
        [DataMember]
        public decimal CreditSalePaid { get; set; }
        [DataMember]
        public int CreditSaleAccount { get; set; }
        [DataMember]
        public decimal EPaymentPaid { get; set; }
        [DataMember]
        public string EPaymentTransactionId { get; set; }
        [DataMember]
        public AccountDetails CreditSaleAccountDets { get; set; }
        [DataMember]
        public decimal TopupPaid { get; set; }
        [DataMember]
        public AccountLedgerBalance TopupAccountDets { get; set; }
        /// <summary>
        /// This property is to get the total RoundOff amount
        /// </summary>
        [DataMember]
        public decimal TotalRoundOff { get { return totalRoundOff; } set { totalRoundOff = value; } }

        /// <summary>
        /// This property is to get the total Change amount
        /// </summary>
        [DataMember]
        public decimal TotalChangeAmount { get { return totalChangeAmount; } set { totalChangeAmount = value; } }

        /// <summary>
        /// This property is to get the total Scheme amount
        /// </summary>
        [DataMember]
        public decimal TotalSchemeAmount { get { return totalSchemeAmount; } set { totalSchemeAmount = value; } }

        [DataMember]
        public int ChequeAccount { get { return chequeAccount; } set { chequeAccount = value; } }
        /// <summary>
        /// PointsRedeemed and PointsBalance are stored independently. Redeeming points does not
        /// lower the balance here.
        /// </summary>
        [DataMember]
        public double PointsRedeemed { get { return pointsRedeemed; } set { pointsRedeemed = value; } }
        [DataMember]
        public double PointsBalance { get { return pointsBalance; } set { pointsBalance = value; } }
        [DataMember]
        public decimal PreorderDeposit { get { return preorderDeposit; } set { preorderDeposit = value; } }

        [DataMember]
        public List<CardDetails> CreditCardDet { get { return m_CreditCardDet; } set { m_CreditCardDet = value; } }
        [DataMember]
        public List<CardDetails> DebitCardDet { get { return m_DebitCardDet; } set { m_DebitCardDet = value; } }
        [DataMember]
        public List<GiftVoucherForBillSettlement> GVDet { get { return m_GVDet; } set { m_GVDet = value; } }
        [DataMember]
        public List<CustLineWise> DummyBillFromBS { get { return _dummyBillFromBS; } set { _dummyBillFromBS = value; } }        
        [DataMember]
        public List<SchemesPrompt> SchemesAppliedList { get; set; }
        [DataMember]
        public string SchemesAppliedText { get { return _schemesAppliedText; } set { _schemesAppliedText = value; } }
        [DataMember]
        public List<DiscountVoucherReg> DiscountVoucherDet { get { return m_DiscountVoucherDet; } set { m_DiscountVoucherDet = value; } }
        [DataMember]
        public List<GvReg> GVRegDetails { get; set; }
        /// <summary>
        /// PrinterInfo has no DataContract attribute, so this member is written by serializing
        /// PrinterInfo's public read/write properties.
        /// </summary>
        [DataMember]
        public PrinterInfo PrinterInfoDets { get; set; }
        [DataMember]
        public OrderType FoodCourtOrderType { get; set; }
        [DataMember]
        public string CustomerName { get; set; }
        [DataMember]
        public string PhoneNumber { get; set; }
        [DataMember]
        public List<MemberPointsRedempCal> MemberPointsDet { get; set; }
        [DataMember]
        public List<CardDetails> EPaymentDet { get; set; }
        [DataMember]
        public List<CreditNote> CreditNoteDetails { get; set; }
        [DataMember]
        public string TokenNumber { get; set; }
        #region Integrations

        /// <summary>
        /// This Prop will be used to specify the total payment collected via payment integration
        /// </summary>
        [DataMember]
        public decimal PaymentIntegrationAmount { get; set; }
        /// <summary>
        /// Payment Integration Response
        /// </summary>
        [DataMember]
        public List<CardIntegrationResponse> CardIntegrationResponses { get; set; }
        /// <summary>
        /// This is stored apart from PaymentIntegrationAmount and EPaymentPaid, and nothing here
        /// adds wallet payments into TotalPaidAmt.
        /// </summary>
        [DataMember]
        public decimal WalletIntegrationPaid { get; set; }
        [DataMember]
        public List<CardDetails> WalletIntegrationDet { get; set; }
        #endregion

        #region Sodexo
        [DataMember]
        public decimal SodexoAmountPaid { get; set; }
        [DataMember]
        public SodexoAccountDetails SodexoAccountDets { get; set; }
        #endregion
    }

    /// <summary>
    /// The two decimals are independent, and nothing in this class compares Amount with
    /// SodexoPermissibleAmt.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SodexoAccountDetails
    {
        [DataMember]
        public decimal Amount { get; set; }
        [DataMember]
        public decimal SodexoPermissibleAmt { get; set; }
    }

}
