/*
 * One row of an info panel, keyed by iPanelId and iRow, with a field value, an item name, a
 * variable value and a details int. It also holds arrays of panel voucher types and
 * VWVoucherTransOn entries, and VWVoucherPanels.ArrVoucherInfoPanel holds these rows.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherInfoPanel
    {

        [DataMember]
        public int iFieldVal { get; set; }

        [DataMember]
        public string sItemName { get; set; }

        [DataMember]
        public string sVariableVal { get; set; }

        [DataMember]
        public int iTransDetails { get; set; }

        [DataMember]
        public int iRow { get; set; }

        [DataMember]
        public int iPanelId { get; set; }

        [DataMember]
        public VWVoucherPanelVoucherTypes[] ArrVoucherPanelVoucherTypes { get; set; }

        [DataMember]
        public VWVoucherTransOn[] ArrVoucherTransOn { get; set; }
    }
}
