using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A modifier product of a modifier group: product, unit, quantity, whether it is picked by default and whether it is free of charge.
    /// </summary>
    [Serializable, DataContract]
    public class ProductModifiers
    {
        [DataMember]
        public int ProdModifier { get; set; }

        [DataMember]
        public int Unit { get; set; }

        [DataMember]
        public double Quantity { get; set; }

        [DataMember]
        public bool Default { get; set; }

        [DataMember]
        public bool Notchargeable { get; set; }
    }
}
