/*
 * Data-contract record for a unit master: id, name, code, alias, a count of decimals and a
 * rounding type held as a byte, so 0 to 255. All six properties are DataMembers, so each one is
 * serialized.
 */
using System;

namespace Focus.CoreMasters.DataStructs
{
    [System.Runtime.Serialization.DataContract, Serializable]
    public class UnitMasterDs
    {
        [System.Runtime.Serialization.DataMember]
        public int UnitId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string UnitName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string UnitCode { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int NoOfDecimals { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Alias { get; set; }

        [System.Runtime.Serialization.DataMember]
        public byte RoundingType { get; set; }
    }
}
