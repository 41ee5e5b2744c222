/*
 * Groups an array of voucher settings and an array of voucher views into one serializable data
 * contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class ExportVoucherWizard
    {

        [DataMember]
        public VWVoucherSettings[] ArrVoucherSettings { get; set; }

        [DataMember]
        public VWVoucherViews[] ArrVoucherViews { get; set; }
    }
}
