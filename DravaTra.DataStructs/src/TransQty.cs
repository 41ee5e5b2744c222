/*
 * Defines TransQty, one entry in MRPOrdersToRaise.lstTransQty, tying a transaction id to a
 * quantity, due date, document number, customer and document type.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class TransQty
    {
        [DataMember]
        public int iTransactionID { get; set; }

        /// <summary>
        /// Typed double despite the i prefix, so it can hold fractional quantities.
        /// </summary>
        [DataMember]
        public double iQty { get; set; }

        [DataMember]
        public int iDueDate { get; set; }

        [DataMember]
        public string sDocumentNo { get; set; }

        [DataMember]
        public string sCustomer { get; set; }

        [DataMember]
        public int iDocumentType { get; set; }
    }
}
