/*
 * Lists POS voucher types, each marked EnumMember, valued by position from PosVoucher at 0 to
 * VoidPosVoucher at 20, so inserting a member shifts every later value.
 */
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    public enum PosPrefVTypePos
    {
        [EnumMember]
        PosVoucher,
        [EnumMember]
        JournalVoucher,
        [EnumMember]
        PreOrdVoucher,
        [EnumMember]
        PreOrdCancellationVoucher,
        [EnumMember]
        SalesReturnVoucher,
        [EnumMember]
        SalesReturnJourVoucher,
        [EnumMember]
        HomeDeliveryVoucher,
        [EnumMember]
        GiftVoucher,
        /// <summary>
        /// The cash voucher types sit at 8, 9 and 10, in the same order as CashIn, CashOut and
        /// CashCollection in ScreenId, which numbers them 1 to 3 instead.
        /// </summary>
        [EnumMember]
        CashInVoucher,
        [EnumMember]
        CashOutVoucher,
        [EnumMember]
        CashCollectionVoucher,
        [EnumMember]
        KittingVoucher,
        [EnumMember]
        DeKittingVoucher,
        [EnumMember]
        VoidAdjustmentVoucher,
        [EnumMember]
        EODVoucher,
        [EnumMember]
        EODWastageVoucher,
        [EnumMember]
        IssueProcessVoucher,
        [EnumMember]
        ReceivedFromProdVoucher,
        [EnumMember]
        ShortageInStockVoucher,
        [EnumMember]
        PreOrderPosVoucher,
        [EnumMember]
        VoidPosVoucher
    }
}
