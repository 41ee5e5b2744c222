/*
 * Holds a font's family, size, style, weight, colours and line decorations as one record. The
 * class is Serializable and every property is a DataMember, so it travels as a binary object or as
 * a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class FontClass
    {
        [DataMember]
        public string FontFamily { get; set; }

        [DataMember]
        public double FontSize { get; set; }

        [DataMember]
        public int FontStyle { get; set; }

        [DataMember]
        public int FontWeight { get; set; }

        /// <summary>
        /// Colours are plain ints here, not colour objects, so callers convert them to and from
        /// their own colour type.
        /// </summary>
        [DataMember]
        public int Foreground { get; set; }

        [DataMember]
        public int Background { get; set; }

        [DataMember]
        public bool UnderLine { get; set; }

        [DataMember]
        public bool StrikeThrough { get; set; }

        [DataMember]
        public bool OverLine { get; set; }

        [DataMember]
        public bool BaseLine { get; set; }
    }
}
