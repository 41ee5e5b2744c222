/*
 * Holds VoucherType and eleven more int settings: nine voucher members and two Acc members. Each
 * member is set and serialized on its own, and any member absent from incoming data reads back as
 * 0. No member sets an Order, so data-contract serialization writes them in alphabetical order.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWHirePurchase
    {

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public int ExchGoodsVoucher { get; set; }

        [DataMember]
        public int ExtFinVoucher { get; set; }

        [DataMember]
        public int PDCVoucher { get; set; }

        [DataMember]
        public int ECSVoucher { get; set; }

        [DataMember]
        public int CashVoucher { get; set; }

        [DataMember]
        public int ChequeVoucher { get; set; }

        [DataMember]
        public int GiftCardVoucher { get; set; }

        [DataMember]
        public int GiftCouponVoucher { get; set; }

        [DataMember]
        public int CardVoucher { get; set; }

        [DataMember]
        public int GiftCardAcc { get; set; }

        [DataMember]
        public int GiftVoucherAcc { get; set; }
    }
}
