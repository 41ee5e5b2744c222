/*
 * Records one stock reservation for a product and warehouse. It gives the reservation type both as
 * int and as string, and also holds voucher type and number, due date, decimal stock and used
 * quantities, transaction id, priority and document type.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Data Structure For Reservations (SO And Planning)
    /// </summary>
    [DataContract]
    [Serializable]
    public class MRPReservation
    {
        [DataMember]
        public int iReservationType { get; set; }

        [DataMember]
        public string sReservationType { get; set; }

        [DataMember]
        public int iProductID { get; set; }

        [DataMember]
        public string sVoucherType { get; set; }

        [DataMember]
        public string sVoucherNo { get; set; }

        [DataMember]
        public int iWarehouseID { get; set; }

        /// <summary>
        /// The due date is held both as this DateTime and as the int iDueDate, and neither is
        /// derived from the other.
        /// </summary>
        [DataMember]
        public DateTime dtDueDate { get; set; }

        [DataMember]
        public int iDueDate { get; set; }

        [DataMember]
        public decimal dStock { get; set; }

        [DataMember]
        public decimal dUsedQty { get; set; }

        [DataMember]
        public int iTransactionID { get; set; }

        [DataMember]
        public int iPriority { get; set; }

        [DataMember]
        public string sDocumentType { get; set; }

    }
}
