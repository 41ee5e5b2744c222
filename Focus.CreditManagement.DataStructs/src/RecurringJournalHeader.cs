using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A recurring journal definition (code) and its schedule lines.
    /// </summary>
    [Serializable, DataContract]
    public class RecurringJournalHeader
    {
        [DataMember]
        public int RJId { get; set; }

        [DataMember]
        public string RJCode { get; set; }

        [DataMember]
        public RecurringJournalDetails[] RJDetails { get; set; }
    }
}
