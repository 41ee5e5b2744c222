/*
 * Carries one grid column's settings: the field it shows, its caption, alignment, position, width
 * and the hidden, default and internal-field flags, all as a serializable data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// One column of a customized grid (tCore_GridCustomizationDetails).
    /// </summary>
    [Serializable, DataContract]
    public class GridCustomizationDetails
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string FieldCaption { get; set; }

        /// <summary>
        /// Alignment and Position are bytes, so each holds only 0 to 255; for Position that allows
        /// at most 256 distinct column slots.
        /// </summary>
        [DataMember]
        public byte Alignment { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public bool IsInternalStdField { get; set; }

        [DataMember]
        public byte Position { get; set; }

        [DataMember]
        public int Width { get; set; }
    }
}
