/*
 * One panel variable row, keyed by iPanelId and iRow, with an InfoPanelVariables value and an item
 * name; VWInfoPanel.ArrVariables holds these.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWInfoPanelVariable
    {

        [DataMember]
        public int iPanelId { get; set; }

        [DataMember]
        public int iRow { get; set; }

        [DataMember]
        public InfoPanelVariables iVariable { get; set; }

        [DataMember]
        public string sItemName { get; set; }
    }
}
