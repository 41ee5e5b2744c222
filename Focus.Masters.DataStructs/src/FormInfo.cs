/*
 * Carries one form's rules, unique constraints, external modules and tab order as objects. The
 * rules and unique constraints that were deleted are sent only as plain int id arrays, not as full
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormInfo
    {
        [DataMember]
        public int[] DeletedRules { get; set; }

        [DataMember]
        public int[] DeletedUniqueConstraints { get; set; }

        [DataMember]
        public FormsExternalModule[] ExternalModule { get; set; }

        [DataMember]
        public int FormID { get; set; }

        [DataMember]
        public Rules[] Rules { get; set; }

        [DataMember]
        public TabsOrder[] TabsOrder { get; set; }

        [DataMember]
        public UniqueConstraints[] UniqueConstraints { get; set; }
    }
}
