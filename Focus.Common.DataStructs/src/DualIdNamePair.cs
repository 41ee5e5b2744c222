using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Two ids with a display name: a BOM of the BOM list (ID the BOM, ID2 one of its variants,
    /// 0 for the whole BOM, Name its code); the BOMs a multiple delete keeps come back with
    /// Name telling why.
    /// </summary>
    [Serializable, DataContract]
    public class DualIdNamePair
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int ID2 { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
