/*
 * Records, for one transaction id, the transaction mode, which schemes were applied and the scheme
 * prompts tied to them. It also carries a DbOperation value, an array of deleted transaction ids
 * and audit fields: creator, modifier, locations and three timestamps. Every property is a
 * [DataMember].
 */
using Focus.Masters.DataStructs.ViewStructs;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class CustTransSchemesApplied
    {
        private long iTransactionId;

        private TransactionModes presentTransMode;

        private bool isSchemesApplied;

        private List<SchemesPrompt> tranSchemesPrompts;

        private int iId;

        [DataMember]
        public long TransactionId
        {
            get
            {
                return iTransactionId;
            }
            set
            {
                iTransactionId = value;
            }
        }

        [DataMember]
        public TransactionModes PresentTransMode
        {
            get
            {
                return presentTransMode;
            }
            set
            {
                presentTransMode = value;
            }
        }

        /// <summary>
        /// A list of short and int pairs with no default, so it is null until assigned.
        /// IsSchemesApplied is a separate flag, and nothing here keeps it in step with this list.
        /// </summary>
        [DataMember]
        public List<KeyValuePair<short, int>> SchemesApplied { get; set; }

        [DataMember]
        public List<SchemesPrompt> TranSchemesPrompts
        {
            get { return tranSchemesPrompts; }
            set { tranSchemesPrompts = value; }
        }

        [DataMember]
        public bool IsSchemesApplied
        {
            get { return isSchemesApplied; }
            set { isSchemesApplied = value; }
        }

        [DataMember]
        public int Id
        {
            get { return iId; }
            set { iId = value; }
        }

        [DataMember]
        public DbOperationMode DbOperation { get; set; }

        [DataMember]
        public long[] DeletedTransactionIds { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public int EditingLocation { get; set; }


        /// <summary>
        /// CreatedDate, ModifiedDate and SyncReceivedDate are long values, not DateTime. This class
        /// does no conversion, so code that writes them and code that reads them must use the same
        /// encoding.
        /// </summary>
        [DataMember]
        public long CreatedDate { get; set; }

        [DataMember]
        public long ModifiedDate { get; set; }

        [DataMember]
        public long SyncReceivedDate { get; set; }

        [DataMember]
        public bool EditedFrom { get; set; }
    }
}
