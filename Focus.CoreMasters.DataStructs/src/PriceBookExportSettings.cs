/*
 * Holds the settings for an export: the price book type, the IsNew, IsEdit, IsDeleted and IsAll
 * flags, source and target location ids, an IdNamePair array and a single MaxId, a last send date,
 * advanced filter queries and a manual-export flag.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
   public class PriceBookExportSettings
    {
        [DataMember]
        public PriceBookType PBType { get; set; }

        [DataMember]
        public Boolean IsNew { get; set; }

        [DataMember]
        public Boolean IsEdit { get; set; }

        [DataMember]
        public Boolean IsDeleted { get; set; }

        [DataMember]
        public Boolean IsAll { get; set; }

        [DataMember]
        public Int32 ToLocationId { get; set; }

        [DataMember]
        public Focus.Common.DataStructs.IdNamePair[] LocationWiseMaxId { get; set; }

        [DataMember]
        public Int32 MaxId { get; set; }

        /// <summary>
        /// Int64, matching the width of the date stamps in PriceBookDetails.
        /// </summary>
        [DataMember]
        public Int64 LastSendDate { get; set; }

        [DataMember]
        public Focus.Common.DataStructs.AdvanceFilterQuery[] FilterQuery { get; set; }

        [DataMember]
        public Int32 SourceLocationId { get; set; }

        [DataMember]
        public Boolean IsManualExport { get; set; }     
    }
}
