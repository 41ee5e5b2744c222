/*
 * Describes one storer row with identity, contact and login strings and a Select flag for picking
 * rows; all strings are null and Select is false until set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class StorerDetail
    {
        [DataMember]
        public string CompanyName { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public bool Select { get; set; }

        [DataMember]
        public string StorerCode { get; set; }

        [DataMember]
        public int StorerId { get; set; }

        [DataMember]
        public string StorerName { get; set; }
    }
}
