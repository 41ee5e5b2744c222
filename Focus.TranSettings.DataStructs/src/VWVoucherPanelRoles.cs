/*
 * Pairs a panel id with a role id; VWVoucherPanels.ArrVoucherPanelRoles holds these.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherPanelRoles
    {

        [DataMember]
        public int iPanelId { get; set; }

        [DataMember]
        public int iRoleId { get; set; }
    }
}
