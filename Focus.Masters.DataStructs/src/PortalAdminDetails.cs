/*
 * Gathers portal settings as one contract: the customer details, and a chosen field id beside a
 * list of IdNamePair candidates for SONO, Status1 and Status2. It also holds a ShipTo field id
 * with no list, the StorerPortalLink text and the UpdateSOStatus switch.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class PortalAdminDetails
    {
        /// <summary>
        /// Null until set, like the three candidate lists.
        /// </summary>
        [DataMember]
        public CustomerDetail[] CustomerDetails { get; set; }

        [DataMember]
        public int SONOFieldId { get; set; }

        [DataMember]
        public List<IdNamePair> SONoFields { get; set; }

        [DataMember]
        public int ShipToFieldID { get; set; }

        [DataMember]
        public int Status1FieldID { get; set; }

        [DataMember]
        public List<IdNamePair> Status1Fields { get; set; }

        [DataMember]
        public int Status2FieldID { get; set; }

        [DataMember]
        public List<IdNamePair> Status2Fields { get; set; }

        [DataMember]
        public string StorerPortalLink { get; set; }

        [DataMember]
        public bool UpdateSOStatus { get; set; }
    }
}
