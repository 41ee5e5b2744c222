/*
 * Links a master id and field id to a report id with two int filters; VWVoucherSettings carries
 * these in its VoucherReports array.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VoucherReport
    {

        [DataMember]
        public int iMasterId { get; set; }

        [DataMember]
        public int iFieldId { get; set; }

        [DataMember]
        public int iReportId { get; set; }

        [DataMember]
        public int iFilter1 { get; set; }

        [DataMember]
        public int iFilter2 { get; set; }
    }
}
