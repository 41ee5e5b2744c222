/*
 * Carries int export field ids, a target company id, a send type, email and FTP strings, and five
 * bool switches for one voucher type as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWIntraCompany
    {

        /// <summary>
        /// Null, not empty, when absent from incoming data.
        /// </summary>
        [DataMember]
        public int[] ArrVoucherExportFields { get; set; }

        [DataMember]
        public bool Confirm { get; set; }

        [DataMember]
        public bool SendTransaction { get; set; }

        [DataMember]
        public int SendType { get; set; }

        /// <summary>
        /// EmailId and the three Ftp strings are ordinary data members, so they are written out
        /// with every other member whenever the object is serialized.
        /// </summary>
        [DataMember]
        public string EmailId { get; set; }

        [DataMember]
        public string FtpAddress { get; set; }

        [DataMember]
        public string FtpUserName { get; set; }

        [DataMember]
        public string FtpPassword { get; set; }

        [DataMember]
        public int UniqueId { get; set; }

        [DataMember]
        public int TargetCompanyId { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public bool IntraCompanyAutoUpdate { get; set; }

        [DataMember]
        public bool IntraCompanyTransaction { get; set; }

        [DataMember]
        public bool IntraCompanyEmail { get; set; }

        [DataMember]
        public bool IntraCompanySave { get; set; }
    }
}
