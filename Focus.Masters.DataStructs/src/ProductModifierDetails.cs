using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A modifier group of a product (POS): its index and caption, whether several may be picked, whether extras beyond it are refused, the least and most choices, and its modifier products.
    /// </summary>
    [Serializable, DataContract]
    public class ProductModifierDetails
    {
        [DataMember]
        public int ModifierIndex { get; set; }

        [DataMember]
        public string ModifierName { get; set; }

        [DataMember]
        public bool IsMultipleModifier { get; set; }

        [DataMember]
        public bool RestrictExtraModifier { get; set; }

        [DataMember]
        public int MinChoice { get; set; }

        [DataMember]
        public int MaxChoice { get; set; }

        [DataMember]
        public ProductModifiers[] ProductModifiers { get; set; }
    }
}
