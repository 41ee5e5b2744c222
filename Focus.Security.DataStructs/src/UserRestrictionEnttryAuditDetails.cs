/*
 * Carries one line of a user audit for display as a WCF data contract. Every value, including the
 * old and new ones, is already a string.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// One changed master restriction in a user's audit entry.
    /// </summary>
    [Serializable, DataContract]
    public class UserRestrictionEnttryAuditDetails
    {
        [DataMember]
        public string MasterName { get; set; }

        [DataMember]
        public string OldValue { get; set; }

        [DataMember]
        public string NewValue { get; set; }

        [DataMember]
        public string OldAction { get; set; }

        [DataMember]
        public string NewAction { get; set; }

        /// <summary>
        /// The lower-case property name is used as is, so the serialized member name is status.
        /// </summary>
        [DataMember]
        public string status { get; set; }
    }
}
