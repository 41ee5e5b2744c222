/*
 * A serializable table record with identity, floor and section ids, seat counts, an image, outlet,
 * security type and four edge positions stored as doubles.
 */
using System;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion

    [Serializable]
    [DataContract]
    public class TblTable
    {
        #region Properties
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public int FloorId { get; set; }

        [DataMember]
        public int SectionId { get; set; }

        [DataMember]
        public int NumberOfSeats { get; set; }

        [DataMember]
        public byte[] Image { get; set; }

        [DataMember]
        public int OutletId { get; set; }

        /// <summary>
        /// TableId is a separate member from Id, and this class does not set either one from the
        /// other.
        /// </summary>
        [DataMember]
        public int TableId { get; set; }

        /// <summary>
        /// Left, Top, Right and Bottom are stored independently, and nothing here keeps Right at or
        /// above Left or Bottom at or above Top.
        /// </summary>
        [DataMember]
        public double Left { get; set; }

        [DataMember]
        public double Top { get; set; }

        [DataMember]
        public double Right { get; set; }

        [DataMember]
        public double Bottom { get; set; }

        [DataMember]
        public short SecurityType { get; set; }

        /// <summary>
        /// OccupiedSeats is not checked against NumberOfSeats, so a caller can set more occupied
        /// seats than the table has.
        /// </summary>
        [DataMember]
        public int OccupiedSeats { get; set; }

        #endregion
    }
}
