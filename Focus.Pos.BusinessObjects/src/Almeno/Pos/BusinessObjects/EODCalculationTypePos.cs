/*
 * End-of-day calculation heads for the POS, each pinned to an explicit number from 0 to 43 with no
 * gaps, so every member keeps its number even if lines are moved.
 */
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Sales by tender come first at 0 to 9, from cash through credit sales and e-payment.
    /// </summary>
    public enum EODCalculationTypePos
    {
        [EnumMember]
        CashSales=0,
        [EnumMember]
        CreditCardSales=1,
        [EnumMember]
        DebitCardSales=2,
        [EnumMember]
        ChequeSales=3,
        [EnumMember]
        GiftVoucherSales=4,
        [EnumMember]
        CreditNoteSales=5,
        [EnumMember]
        PointsRedemptionSales=6,
        [EnumMember]
        DiscountVoucherSales=7,
        [EnumMember]
        CreditSales=8,
        [EnumMember]
        EPaymentSales=9,
        /// <summary>
        /// Returns by tender and cash drawer movements fill 10 to 19, ending with round-off and
        /// change.
        /// </summary>
        [EnumMember]
        CashSalesReturn=10,
        [EnumMember]
        GiftVoucherSalesReturn=11,
        [EnumMember]
        CreditNoteSalesReturn=12,
        [EnumMember]
        CreditCardSalesReturn=13,
        [EnumMember]
        DebitCardSalesReturn=14,
        [EnumMember]
        CashIn=15,
        [EnumMember]
        CashOut=16,
        [EnumMember]
        CashCollection=17,
        [EnumMember]
        RoundOffAmount = 18,
        [EnumMember]
        CashChange = 19,
        /// <summary>
        /// Pre-order deposits per tender occupy 20 to 29, followed by pre-order voucher counts and
        /// collected amounts at 30 to 34.
        /// </summary>
        [EnumMember]
        PreOrderCashDeposit = 20,
        [EnumMember]
        PreOrderCreditCardDeposit = 21,
        [EnumMember]
        PreOrderDebitCardDeposit = 22,
        [EnumMember]
        PreOrderChequeDeposit = 23,
        [EnumMember]
        PreOrderGiftVoucherDeposit = 24,
        [EnumMember]
        PreOrderCreditNoteDeposit = 25,
        [EnumMember]
        PreOrderPointsRedemptionDeposit = 26,
        [EnumMember]
        PreOrderDiscountVoucherDeposit = 27,
        [EnumMember]
        PreOrderCreditSaleDeposit = 28,
        [EnumMember]
        PreOrderEPaymentVoucherDeposit = 29,
        [EnumMember]
        PreOrderVoucherCount = 30,
        [EnumMember]
        PreOrderCollectedVoucherCount = 31,
        [EnumMember]
        PreOrderCancelledVoucherCount = 32,
        [EnumMember]
        PreOrderCollectedAmountWithDeposit = 33,
        [EnumMember]
        PreOrderCollectedAmountWithoutDeposit = 34,
        /// <summary>
        /// From 35 on, members are not grouped by kind: EPaymentSalesReturn is 37, apart from the
        /// other returns at 10 to 14, and CreditSaleSalesReturn is 43.
        /// </summary>
        [EnumMember]
        GrossSales = 35,
        [EnumMember]
        SalesReturnProductQuantity = 36,
        [EnumMember]
        EPaymentSalesReturn = 37,
        [EnumMember]
        PrePaidWallet = 38,
        [EnumMember]
        PreOrderPrePaidWalletVoucherDeposit = 39,
        [EnumMember]
        PreOrderCollectedVoucherPreviousDeposit = 40,
        [EnumMember]
        SodexoSale = 41,
        [EnumMember]
        PreOrderSodexoVoucherDeposit = 42,
        [EnumMember]
        CreditSaleSalesReturn = 43,
    }
}
