/*
 * Parameters for fetching forms: the form type, user, language and alternate language ids, and the
 * IsPageLoad and IsReport flags. Every member defaults to 0 or false when unset.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormsRetrieval
    {
        [DataMember]
        public int AltLanguageId { get; set; }

        [DataMember]
        public int FormTypeId { get; set; }

        [DataMember]
        public bool IsPageLoad { get; set; }

        [DataMember]
        public bool IsReport { get; set; }

        [DataMember]
        public int LanguageId { get; set; }

        [DataMember]
        public int UserId { get; set; }
    }
}
