/*
 * A caption in one language, keyed by LanguageId. Forms, tabs and fields each carry an array of
 * these.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormLanguageDtls
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public int LanguageId { get; set; }
    }
}
