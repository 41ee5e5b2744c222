/*
 * Describes one info panel: its id, name and InfoType, plus arrays of VWVoucherRefreshOn,
 * VWVoucherTransOn and VWInfoPanelVariable items. Each array is null when absent.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWInfoPanel
    {

        [DataMember]
        public VWVoucherRefreshOn[] ArrRefreshOn { get; set; }

        [DataMember]
        public VWVoucherTransOn[] ArrFilterTransOn { get; set; }

        [DataMember]
        public VWInfoPanelVariable[] ArrVariables { get; set; }

        [DataMember]
        public int PanelId { get; set; }

        [DataMember]
        public string sPanelName { get; set; }

        [DataMember]
        public InfoType Type { get; set; }
    }
}
