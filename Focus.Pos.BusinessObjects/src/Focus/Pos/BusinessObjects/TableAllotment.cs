/*
 * A serializable seating request holding a reservation id, guest count, chosen tables as
 * IdNamePair entries, table capacity, section price index, member id, and cover and premium
 * charges.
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
    public class TableAllotment
    {
        #region Properties

        [DataMember]
        public int ReservId { get; set; }

        [DataMember]
        public int NoOfPax { get; set; }

        [DataMember]
        public List<IdNamePair> SelectedTables { get; set; }

        [DataMember]
        public int TableCapacity { get; set; }

        [DataMember]
        public short SectionPriceIndex { get; set; }

        [DataMember]
        public int MemberID { get; set; }

        [DataMember]
        public decimal MinimumCoverChargesPerPAX { get; set; }
        /// <summary>
        /// ExtraPremiumCharge (int) and ExtraPremiumCharges (decimal) differ only by a trailing s.
        /// TblSection declares ExtraPremiumCharge as a short, which widens into this int without a
        /// cast.
        /// </summary>
        [DataMember]
        public int ExtraPremiumCharge { get; set; }
        [DataMember]
        public decimal ExtraPremiumCharges { get; set; }
        #endregion
    }
}
