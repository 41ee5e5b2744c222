/*
 * A serializable bundle for a whole seating layout: floor, section and table lists plus the
 * reservations, each typed as IList.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion

    [Serializable]
    [DataContract]
    public class TblLayout
    {
        #region Properties

        /// <summary>
        /// TblTable entries carry FloorId and SectionId values, and nothing here checks that they
        /// match entries in FloorList and SectionList.
        /// </summary>
        [DataMember]
        public IList<TblFloor> FloorList { get; set; }

        [DataMember]
        public IList<TblSection> SectionList { get; set; }

        [DataMember]
        public IList<TblTable> TableList { get; set; }

        [DataMember]
        public IList<TblResvDtls> Reservation { get; set; }
        #endregion
    }
}
