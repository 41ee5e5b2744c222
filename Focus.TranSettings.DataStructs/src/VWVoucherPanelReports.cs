/*
 * Describes one report shown in a panel: its ids, an sRSSURL string, a graph type, a refresh rate
 * and a refresh unit, plus its voucher types in RepVTypes. Nothing here combines iRefreshRate with
 * iRefreshUnit.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherPanelReports
    {

        [DataMember]
        public int iPanelReportId { get; set; }

        [DataMember]
        public int iPanelId { get; set; }

        [DataMember]
        public string sRSSURL { get; set; }

        [DataMember]
        public int iReportId { get; set; }

        [DataMember]
        public int iGraphType { get; set; }

        [DataMember]
        public int iRefreshRate { get; set; }

        [DataMember]
        public int iRefreshUnit { get; set; }

        [DataMember]
        public VWVoucherPanelRepVTypes[] RepVTypes { get; set; }
    }
}
