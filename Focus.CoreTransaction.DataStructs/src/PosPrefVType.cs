/*
 * Lists the POS voucher kinds, each marked EnumMember. Their values follow declaration order, from
 * PosVoucher (0) to VoidPosVoucher (20), so inserting a member renumbers every later one.
 */
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    public enum PosPrefVType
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
        /// <summary>
        /// PreOrderPosVoucher (19) is a separate value from PreOrdVoucher (2) and
        /// PreOrdCancellationVoucher (3).
        /// </summary>
        [EnumMember]
        PreOrderPosVoucher,
        [EnumMember]
        VoidPosVoucher
    }
}
