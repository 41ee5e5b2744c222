/*
 * Records old-to-new id pairs: MasterIds with int ids, MasterIdsLong with Int64 ids, and
 * MasterIdsCollection grouping int pairs into GiftVoucherIds and DiscountVoucherIds lists, both
 * null until assigned.
 */
using System;

using System.Collections.Generic;



using System.Xml.Serialization;

using System.Runtime.Serialization;


namespace Focus.Pos.BusinessObjects

{
    /// <summary>

    /// Summary description for MasterIds.

    /// </summary>

    [Serializable]

    [DataContract]

    public class MasterIdsCollection

    {

        [DataMember]
        public List<MasterIds> GiftVoucherIds { get; set; }

        [DataMember]
        public List<MasterIds> DiscountVoucherIds { get; set; }
    }

    /// <summary>

    /// Summary description for MasterIds.

    /// </summary>

    [Serializable]

    [DataContract]

    public class MasterIds

    {

        /// <summary>
        /// Nothing here prevents duplicate OldId values in one list, so a lookup by OldId may find
        /// more than one pair.
        /// </summary>
        [DataMember]
        public int OldId { get; set; }

        [DataMember]
        public int NewId { get; set; }
    }

    /// <summary>

    /// Summary description for MasterIdsLong.

    /// </summary>

    [Serializable]

    [DataContract]

    public class MasterIdsLong

    {

        /// <summary>
        /// The Int64 form holds ids beyond int range: 3000000000 fits here but not in MasterIds.
        /// </summary>
        [DataMember]
        public Int64 OldId { get; set; }

        [DataMember]
        public Int64 NewId { get; set; }
    }
}
