/*
 * Data contract carrying the keys of one cheque-discounting record or request: a bank, a customer
 * account, a start and end date held as integers, and four long identifiers for transactions and a
 * header.
 */
using System;
using System.Runtime.Serialization;


namespace Focus.CoreTransaction.DataStructs
{
    [Serializable, DataContract]
    public class ChequeDiscounting
    {
        [DataMember]
        public int iBankId { get; set; }

        [DataMember]
        public long iCustAccId { get; set; }

        [DataMember]
        public int iStartDate { get; set; }

        [DataMember]
        public int iEndDate { get; set; }


        [DataMember]
        public long iTransactionId { get; set; }

        [DataMember]
		public long iTransIdDiscounted { get; set; }

        [DataMember]
        public long iHeaderId { get; set; }

        [DataMember]
        public long iMarginTransId { get; set; }

    }

}
