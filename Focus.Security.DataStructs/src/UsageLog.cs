/*
 * Records one menu usage as a WCF data contract. Every property is a DataMember, and the class
 * only holds values.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// One opening of a menu by a user, from open to close.
    /// </summary>
    [Serializable, DataContract]
    public class UsageLog
    {
        [DataMember]
        public int UserID { get; set; }

        [DataMember]
        public string LoginName { get; set; }

        [DataMember]
        public string IPAddress { get; set; }

        [DataMember]
        public int MenuID { get; set; }

        [DataMember]
        public string MenuName { get; set; }

        [DataMember]
        public int OldMenuId { get; set; }

        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public int ChildID { get; set; }

        /// <summary>
        /// The open and close moments are each split into an int date and an int time, so working
        /// out a duration needs both pairs. Nothing here checks that the close comes after the
        /// open.
        /// </summary>
        [DataMember]
        public int OpenDate { get; set; }

        [DataMember]
        public int OpenTime { get; set; }

        [DataMember]
        public int CloseDate { get; set; }

        [DataMember]
        public int CloseTime { get; set; }
    }
}
