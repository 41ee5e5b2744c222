/*
 * Pairs a MapId with a MapCompanyId; Mapping and MappingSave start with the same two properties.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public class MappedCompanies
    {
        [DataMember]
        public int MapId { get; set; }

        [DataMember]
        public int MapCompanyId { get; set; }
    }
}
