/*
 * Pairs a panel id with an int refresh value, carried as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherRefreshOn
    {

        [DataMember]
        public int iPanelId { get; set; }

        [DataMember]
        public int iRefreshOn { get; set; }
    }
}
