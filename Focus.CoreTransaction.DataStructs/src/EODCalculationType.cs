using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A DataContract-less enum with EnumMember on every field serializes by member name; renaming
    /// breaks the wire format.
    /// </summary>
    public enum EODCalculationType
    {
        [EnumMember]
        CashSales,
        [EnumMember]
        VoucherSales,
        [EnumMember]
        CreditSales,
        [EnumMember]
        CreditNoteRedemption,
        [EnumMember]
        CardSales,
        /// <summary>
        /// CardSales1 and CuponSales1 are separate members with their own values, 5 and 7.
        /// </summary>
        [EnumMember]
        CardSales1,
        [EnumMember]
        CuponSales,
        [EnumMember]
        CuponSales1,
        [EnumMember]
        CashSalesReturn,
        [EnumMember]
        CuponSalesReturn,
        [EnumMember]
        CreditSalesReturn,
        [EnumMember]
        CashIn,
        [EnumMember]
        CashOut,
        [EnumMember]
        RoundOfAmount,
        [EnumMember]
        CashCollection,
        [EnumMember]
        PreOrderCash,
        [EnumMember]
        DiscountVoucher,
        [EnumMember]
        CashChange,
        [EnumMember]
        CreditNoteIssue,
        /// <summary>
        /// Last member is 19, following implicit numbering from CashSales at 0.
        /// </summary>
        [EnumMember]
        PointsRedemption,
        // The takings kinds 008's day-end switches over, with the values its comments give (cash sales 0 …
        // patient advance by receipt 19); non-inventory counter sales and returns, commented 11 and 12, take
        // 20 and 21 as CashIn and CashOut above hold 11 and 12.
        Cash_Sales = 0,
        Credit_Sales = 1,
        Credit_Coupon = 2,
        Card = 3,
        CardBank = 4,
        Cheque = 5,
        Manual_Discount = 6,
        Gift_Voucher = 7,
        CheckOut = 10,
        CreditToCashSales = 13,
        NonInventoryPatientAdvance = 14,
        PatientAdvanceRefund = 15,
        DiscountCoupons = 16,
        TotalChange = 17,
        SaleReturn = 18,
        PatientAdvanceReceiptBased = 19,
        NonInventoryCounterSales = 20,
        NonInventoryReturn = 21,
    }
}
