/*
 * Pairs a panel report id with a voucher type; VWVoucherPanelReports.RepVTypes holds these.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherPanelRepVTypes
    {

        [DataMember]
        public int iPanelReportId { get; set; }

        [DataMember]
        public int iVoucherType { get; set; }
    }
}
