using System;
using System.Runtime.Serialization;
using Focus.Transactions.DataStructs;
namespace DravaTra.DataStructs.Utilities
{
    /// <summary>
    /// For sending updated ststus after attempt to post requisition.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RequisitionPostingStatus
    {
        /// <summary>
        /// indicate whether posted.
        /// </summary>
        [DataMember]
        public bool bPosted { get; set; }
        /// <summary>
        /// indicate whether req saved.
        /// </summary>
        [DataMember]
        public bool bReqSaved { get; set; }
        /// <summary>
        /// transaction id.
        /// </summary>
        [DataMember]
        public long iTransactionId { get; set; }
        /// <summary>
        /// SMessage
        /// </summary>
        [DataMember]
        public MessagesToUI sStatusMessage { get; set; }
        /// <summary>
        /// error message
        /// </summary>
        [DataMember]
        public string sErrorMessage { get; set; }
        /// <summary>
        /// transaction error message
        /// </summary>
        [DataMember]
        public string sTransactionErrorMessage { get; set; }
    }
}
