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
        public string DeletedRules { get; set; }

        [DataMember]
        public string DeletedUniqueConstraints { get; set; }

        [DataMember]
        public string ExternalModule { get; set; }

        [DataMember]
        public int FormID { get; set; }

        [DataMember]
        public string Rules { get; set; }

        [DataMember]
        public int TabsOrder { get; set; }

        [DataMember]
        public string UniqueConstraints { get; set; }
    }
}
