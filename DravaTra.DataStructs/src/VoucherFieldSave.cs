/*
 * Defines VoucherFieldSave, pairing a voucher type id with a ScreenVoucher preference object for
 * serialization.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class VoucherFieldSave
    {
        [DataMember]
        public int iVoucherType { get; set; }
        [DataMember]
        public ScreenVoucher VoucherPreference { get; set; }

    }
}
