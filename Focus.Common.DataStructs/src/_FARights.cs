using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The financial-accounting features the licence grants; a feature not granted stays false.
    /// </summary>
    [Serializable, DataContract]
    public class _FARights
    {
        [DataMember]
        public bool VAT { get; set; }

        [DataMember]
        public bool COGS { get; set; }

        [DataMember]
        public bool InterCompanyTransactions { get; set; }

        [DataMember]
        public bool PrintExport { get; set; }

        [DataMember]
        public bool TranSettings { get; set; }
    }
}
