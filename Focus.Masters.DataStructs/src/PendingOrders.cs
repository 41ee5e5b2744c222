/*
 * Holds one pending order row as a serializable contract: quantity, rate and amount are decimal,
 * while the order, shipment and due dates are plain ints whose encoding this class does not fix.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A pending sales order of a customer.
    /// </summary>
    [Serializable, DataContract]
    public class PendingOrders
    {
        [DataMember]
        public int iTransactionID { get; set; }

        [DataMember]
        public string OrderNo { get; set; }

        [DataMember]
        public int OrderDate { get; set; }

        [DataMember]
        public int ShipmentDate { get; set; }

        [DataMember]
        public string Item { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public decimal Rate { get; set; }

        /// <summary>
        /// Amount is stored on its own and is not computed from Quantity and Rate here.
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public int DueDate { get; set; }
    }
}
