/*
 * Form-level settings shared by form descriptions. FormDetail derives from this type, and both are
 * data contracts, so serializing a FormDetail writes these members along with its own. MenuUnder
 * and LastDefaultId are plain ints, and no link between them is checked here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class Form
    {
        [DataMember]
        public bool AllowRevision { get; set; }

        [DataMember]
        public bool AllowSave { get; set; }

        [DataMember]
        public string FormName { get; set; }

        [DataMember]
        public string HTML { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public int LastDefaultId { get; set; }

        [DataMember]
        public int MenuUnder { get; set; }

        [DataMember]
        public string Module { get; set; }

        [DataMember]
        public bool OpenFromMenu { get; set; }

        [DataMember]
        public string VariableName { get; set; }
    }
}
