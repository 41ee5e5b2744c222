/*
 * A serializable request to move a reservation. It holds the reserved tables, all tables, guest
 * count, customer name and phone, date, time, end time and reservation id.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;
namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion

    [Serializable]
    [DataContract]
    public class TblMoveReservation
    {
        [DataMember]
        public System.Collections.Generic.List<IdNamePairPos> lstReservedTbls { get; set; }

        [DataMember]
        public System.Collections.Generic.List<IdNamePairPos> lstAllTbls { get; set; }

        [DataMember]
        public int NoOfGuests { get; set; }
        [DataMember]
        public string CustomerName { get; set; }
        [DataMember]
        public string CustTelNo { get; set; }
        /// <summary>
        /// Date and Time are strings while EndTime is a DateTime, so the start must be parsed
        /// before it can be compared with EndTime.
        /// </summary>
        [DataMember]
        public string Date { get; set; }
        [DataMember]
        public string Time { get; set; }
        [DataMember]
        public DateTime EndTime { get; set; }

        [DataMember]
        public int ReservationId { get; set; }
    }
}
