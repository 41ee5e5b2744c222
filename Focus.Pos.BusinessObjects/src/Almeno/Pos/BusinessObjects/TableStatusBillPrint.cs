/*
 * Serializable data-contract record tying GuestId, TableId and ReservId to a short Status value;
 * all are zero until set.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Focus.Pos.BusinessObjects
{
    [DataContract]
    [Serializable]
    public class TableStatusBillPrint
    {
        [DataMember]
        public int GuestId { get; set; }

        [DataMember]
        public int TableId { get; set; }

        [DataMember]
        public int ReservId { get; set; }

        [DataMember]
        public short Status { get; set; }
    }
}
