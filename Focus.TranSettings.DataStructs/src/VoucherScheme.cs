/*
 * Turns the scheme on or off through bEnableScheme and carries four int discount settings;
 * VWVoucherSettings holds one of these as VoucherScheme.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VoucherScheme
    {

        [DataMember]
        public bool bEnableScheme { get; set; }

        [DataMember]
        public int iDiscountField { get; set; }

        [DataMember]
        public int iAmountDiscountField { get; set; }

        [DataMember]
        public int iBillDiscountPer { get; set; }

        [DataMember]
        public int iBillDiscountAmount { get; set; }
    }
}
