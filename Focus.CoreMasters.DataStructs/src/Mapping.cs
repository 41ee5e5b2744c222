/*
 * Defines two shapes of one company mapping. Mapping adds MapLocationId, IsImported and unit pairs
 * to what MappingSave has, and holds voucher type pairs as VoucherFieldIdsCollection entries.
 * MappingSave keeps only the id, the company and the account, product and tag pairs, and holds
 * voucher types as a Focus.Common.DataStructs.MasterIdCollection.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public class Mapping
    {
        [DataMember]
        public int MapId { get; set; }

        [DataMember]
        public int MapCompanyId { get; set; }

        [DataMember]
        public int MapLocationId { get; set; }

        [DataMember]
        public bool IsImported { get; set; }

        /// <summary>
        /// Account, product, unit and tag pairs all use MasterMappingDetails, so each entry carries
        /// type ids as well as master ids.
        /// </summary>
        [DataMember]
        public MasterMappingDetails[] objAccountMapping { get; set; }

        [DataMember]
        public MasterMappingDetails[] objProductMapping { get; set; }

        [DataMember]
        public MasterMappingDetails[] objUnitsMapping { get; set; }

        [DataMember]
        public MasterMappingDetails[] objTagMapping { get; set; }

        [DataMember]
        public VoucherFieldIdsCollection[] objVoucherTypeMapping { get; set; }
    }

    [Serializable]
    [DataContract]
    public class MappingSave
    {
        [DataMember]
        public int MapId { get; set; }

        [DataMember]
        public int MapCompanyId { get; set; }

        [DataMember]
        public MasterMappingDetails[] objAccountMapping { get; set; }

        [DataMember]
        public MasterMappingDetails[] objProductMapping { get; set; }

        [DataMember]
        public MasterMappingDetails[] objTagMapping { get; set; }

        [DataMember]
        public Focus.Common.DataStructs.MasterIdCollection objVoucherTypeMapping { get; set; }
    }
}
