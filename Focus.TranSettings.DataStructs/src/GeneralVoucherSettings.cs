/*
 * Holds two int settings, ARAPBillAdj and ARAPOptions, as a data contract; VWMiscellenous keeps
 * members of the same names as bytes.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class GeneralVoucherSettings
    {

        [DataMember]
        public int ARAPBillAdj { get; set; }

        [DataMember]
        public int ARAPOptions { get; set; }
    }
}
