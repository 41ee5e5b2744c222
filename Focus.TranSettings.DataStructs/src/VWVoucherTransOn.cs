/*
 * Pairs a row number and a panel id with an int filter value, all carried as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherTransOn
    {

        [DataMember]
        public int iRow { get; set; }

        [DataMember]
        public int iPanelId { get; set; }

        [DataMember]
        public int iFilterTransOn { get; set; }
    }
}
