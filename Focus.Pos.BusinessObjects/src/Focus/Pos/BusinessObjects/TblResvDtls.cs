/*
 * A serializable reservation detail with start and end stamps as long values, member and customer
 * data, telephone, guest count, outlet, booked tables and a previous table id.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Focus.Common.DataStructs;
namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion
    [Serializable]
    [DataContract]
    public class TblResvDtls
    {
        #region Properties
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public long StartDateTime { get; set; }

        [DataMember]
        public long EndDateTime { get; set; }

        [DataMember]
        public int MemberId { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        /// <summary>
        /// Telephone is an int, so it holds at most 2,147,483,647; TblCancelReservation keeps the
        /// number as a string.
        /// </summary>
        [DataMember]
        public int Telephone { get; set; }

        [DataMember]
        public int NoOfGuests { get; set; }

        [DataMember]
        public int OutletId { get; set; }

        [DataMember]
        public List<IdNamePair> TableIds { get; set; }

        /// <summary>
        /// PreviousTableId is a single string, while TableIds holds a list of IdNamePair entries.
        /// </summary>
        [DataMember]
        public string PreviousTableId { get; set; }
        #endregion
    }
}
