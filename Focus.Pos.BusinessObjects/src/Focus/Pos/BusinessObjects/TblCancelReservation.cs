/*
 * A reservation row for a cancellation list, with a Select flag. Only the Select setter calls
 * OnPropertyChanged, so bound views get change calls for that member alone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;
namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion
    [Serializable]
    [DataContract]
    public class TblCancelReservation : NotifyPropertyChangedBase
    {
        #region Members
        private bool _Select;
        #endregion

        #region Properties

        [DataMember] //Reservation Id
        public int ReservationId { get; set; }

        [DataMember] //Member Id
        public int MemberId { get; set; }

        [DataMember] //Member name
        public string MemberName { get; set; }

        [DataMember] //No of guest
        public int NoOfGuests { get; set; }

        [DataMember] //Outlet Id
        public int OutletId { get; set; }

        [DataMember]
        public bool Select { get { return _Select; } set { _Select = value; OnPropertyChanged("Select"); } }

        [DataMember]
        public string TableName { get; set; }

        /// <summary>
        /// Telephone is a string here, while TblResvDtls keeps it as an int.
        /// </summary>
        [DataMember]
        public string Telephone { get; set; }

        #endregion

        /// <summary>
        /// TableIds sits outside the Properties region but is still a [DataMember] and serializes
        /// with the rest. It names IdNamePair by its full Focus.Common.DataStructs path.
        /// </summary>
        [DataMember]
        public List<Focus.Common.DataStructs.IdNamePair> TableIds { get; set; }
    }
}
