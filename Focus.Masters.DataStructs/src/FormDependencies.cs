/*
 * Two arrays of Dependencies entries, Used and arrDependencies, carried by
 * FormDetail.Dependencies. Either may be null when nothing fills it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormDependencies
    {
        [DataMember]
        public Dependencies[] Used { get; set; }

        [DataMember]
        public Dependencies[] arrDependencies { get; set; }
    }
}
