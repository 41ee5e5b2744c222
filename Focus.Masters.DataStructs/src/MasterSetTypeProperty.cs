using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master type's or property's settings as saved and read: the masters, their account type (accounts) or product type and valuation method (products).
    /// </summary>
    [Serializable, DataContract]
    public class MasterSetTypeProperty
    {
        [DataMember]
        public int MasterTypeId { get; set; }
        [DataMember]
        public int[] MasterIds { get; set; }
        [DataMember]
        public int AccountType { get; set; }
        [DataMember]
        public int ProductType { get; set; }
        [DataMember]
        public int ValuationMethod { get; set; }
        [DataMember]
        public string ErrorMessege { get; set; }
    }
}
