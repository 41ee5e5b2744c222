/*
 * Carries the display and validation settings of an extra field: default value, display control,
 * and the hidden, mandatory, multiline, read-only, narration and unique flags. Its data type is
 * the shared MasterDataType enum.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class ExtraFieldProperties
    {
        [DataMember]
        public string DefaultValue { get; set; }

        [DataMember]
        public int DisplayControlId { get; set; }

        [DataMember]
        public bool Hidden { get; set; }

        [DataMember]
        public bool Mandatory { get; set; }

        /// <summary>
        /// Typed as an enum, unlike ExtraField, which holds its data type as an int DataTypeId.
        /// </summary>
        [DataMember]
        public MasterDataType MasterDataType { get; set; }

        [DataMember]
        public bool Multiline { get; set; }

        [DataMember]
        public bool ReadOnly { get; set; }

        [DataMember]
        public bool StdNarration { get; set; }

        [DataMember]
        public bool Unique { get; set; }
    }
}
