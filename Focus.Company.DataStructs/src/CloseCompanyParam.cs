using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// What the year-end closing of a company is to do: the closing date, how stock is carried forward, which masters are retired and which tags are kept, and who closes.
    /// </summary>
    [Serializable, DataContract]
    public class CloseCompanyParam
    {
        [DataMember]
        public int LogId { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int CloingDate { get; set; }

        [DataMember]
        public bool CarryUsingFIFO { get; set; }

        [DataMember]
        public bool Bins { get; set; }

        [DataMember]
        public bool Batch { get; set; }

        [DataMember]
        public bool BRS { get; set; }

        [DataMember]
        public bool PDC { get; set; }

        [DataMember]
        public bool RetireProductWithZeroBalance { get; set; }

        [DataMember]
        public bool RetireAcountWithZeroBalance { get; set; }

        [DataMember]
        public bool RetireProduct { get; set; }

        [DataMember]
        public bool RetireAcount { get; set; }

        [DataMember]
        public bool CopyNewTransactions { get; set; }

        [DataMember]
        public int[] PreserveTagsInv { get; set; }

        [DataMember]
        public int[] PreserveTagsFA { get; set; }

        [DataMember]
        public int OrgRegId { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public CalendarType CalType { get; set; }

        [DataMember]
        public int ServerPullSyncId { get; set; }
    }
}
