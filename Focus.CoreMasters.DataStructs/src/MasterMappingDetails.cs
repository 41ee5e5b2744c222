/*
 * Describes one pairing of a master record between two sides. Each side has a master type id, a
 * master id and an account type id, and MasterMappingId identifies the pairing itself.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public class MasterMappingDetails
    {
        [DataMember]
        public int MasterMappingId { get; set; }

        [DataMember]
        public int CurrentMasterTypeId { get; set; }

        [DataMember]
        public int MappedMasterTypeId { get; set; }

        [DataMember]
        public int CurrentMasterId { get; set; }

        [DataMember]
        public int MappedMasterId { get; set; }

        [DataMember]
        public int CurrentAccTypeId { get; set; }

        [DataMember]
        public int MapAccTypeId { get; set; }
    }
}
