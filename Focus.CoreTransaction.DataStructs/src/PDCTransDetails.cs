/*
 * Links a PDC body row and its transaction to a target body row and transaction, with a year id
 * and an UpdatFA flag.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.DataStructs
{
    [Serializable, DataContract]
    public class PDCTransDetails
    {
        /// <summary>
        /// The body ids are int while both transaction ids below are long.
        /// </summary>
        [DataMember]
        public int BodyId { get; set; }

        [DataMember]
        public int PDCBodyId { get; set; }

        [DataMember]
		public long PDCTransactionId { get; set; }
        
        [DataMember]
		public long TransactionId { get; set; }

        [DataMember]
        public Boolean UpdatFA { get; set; }

        [DataMember]
        public int YearId { get; set; }
    }
}
