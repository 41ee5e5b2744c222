/*
 * One row of invoice data: header id, invoice number, item, quantity, rate, gross and amount.
 * Quantities and money are decimals. ShipmentDate and DueDate are ints, so the code that fills
 * them sets how the dates are encoded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// One of a customer's last invoices.
    /// </summary>
    [Serializable, DataContract]
    public class LastInvoices
    {
        [DataMember]
        public int HeaderId { get; set; }

        [DataMember]
        public string InvoiceNumber { get; set; }

        [DataMember]
        public int ShipmentDate { get; set; }

        [DataMember]
        public string Item { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public decimal Rate { get; set; }

        [DataMember]
        public decimal Gross { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public int DueDate { get; set; }
    }
}
