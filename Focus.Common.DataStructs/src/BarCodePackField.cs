/*
 * Carries an int ProductId, three doubles and ten strings as data contract members, with no logic
 * of its own.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The values of a packed barcode's fields, one member per BarCodeField of a pack.
    /// </summary>
    [Serializable, DataContract]
    public class BarCodePackField
    {
        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public string Batches { get; set; }

        /// <summary>
        /// Gross, Quantity and Rates are double rather than decimal, so a value such as 0.1 is held
        /// in binary floating point and may not match its decimal text exactly.
        /// </summary>
        [DataMember]
        public double Gross { get; set; }

        [DataMember]
        public double Quantity { get; set; }

        [DataMember]
        public double Rates { get; set; }

        [DataMember]
        public string Units { get; set; }

        [DataMember]
        public string RMA { get; set; }

        [DataMember]
        public string Spaces { get; set; }

        [DataMember]
        public string Slash { get; set; }

        [DataMember]
        public string Minus { get; set; }

        [DataMember]
        public string Underscore { get; set; }

        [DataMember]
        public string Barcode1 { get; set; }

        [DataMember]
        public string Barcode2 { get; set; }

        [DataMember]
        public string Barcode3 { get; set; }
    }
}
