/*
 * Pairs a panel id with a user id; VWVoucherPanels.VoucherPanelUsers holds these, and its members
 * lack the i prefix used by the sibling types.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherPanelUser
    {

        [DataMember]
        public int PanelId { get; set; }

        [DataMember]
        public int UserId { get; set; }
    }
}
