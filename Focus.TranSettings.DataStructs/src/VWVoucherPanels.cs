/*
 * Gathers one voucher panel: its id, name, sequence and type, the roles and users linked to it,
 * its info panel rows, its refresh-on ids and one VWVoucherPanelReports object.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherPanels
    {

        [DataMember]
        public int iPanelId { get; set; }

        [DataMember]
        public VWVoucherPanelRoles[] ArrVoucherPanelRoles { get; set; }

        [DataMember]
        public VWVoucherPanelUser[] VoucherPanelUsers { get; set; }

        [DataMember]
        public VWVoucherInfoPanel[] ArrVoucherInfoPanel { get; set; }

        [DataMember]
        public int[] ArrRefreshOn { get; set; }

        [DataMember]
        public int iVoucherType { get; set; }

        [DataMember]
        public string sPanelName { get; set; }

        [DataMember]
        public int iSeq { get; set; }

        [DataMember]
        public int iType { get; set; }

        /// <summary>
        /// A single object, not an array, so a panel carries at most one report entry; it is null
        /// when absent.
        /// </summary>
        [DataMember]
        public VWVoucherPanelReports VoucherPanelReports { get; set; }
    }
}
