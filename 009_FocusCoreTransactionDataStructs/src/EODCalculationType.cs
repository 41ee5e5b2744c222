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
    }
}
