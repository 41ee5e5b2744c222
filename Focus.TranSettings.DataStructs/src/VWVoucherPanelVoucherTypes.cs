/*
 * Pairs a row number with a voucher type; VWVoucherInfoPanel.ArrVoucherPanelVoucherTypes holds
 * these.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherPanelVoucherTypes
    {

        [DataMember]
        public int iRow { get; set; }

        [DataMember]
        public int iVoucherType { get; set; }
    }
}
