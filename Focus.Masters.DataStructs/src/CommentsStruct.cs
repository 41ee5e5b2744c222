/*
 * Carries one credit comment: its author by id and name, its date and text, and the pending order
 * it belongs to. DelinquencyManagement holds these in its Comments array.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A comment on a customer's credit (mCore_MangeCreditComments).
    /// </summary>
    [Serializable, DataContract]
    public class CommentsStruct
    {
        [DataMember]
        public int CommentId { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Stored as an int, not a DateTime, so the party that fills it decides how the date is
        /// encoded.
        /// </summary>
        [DataMember]
        public int CommentDate { get; set; }

        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public int PendingOrderId { get; set; }
    }
}
