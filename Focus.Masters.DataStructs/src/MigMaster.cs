/*
 * Pairs an int ID with a Name, an ArabicName and Vt as a serializable contract, and each string
 * stays null until a caller sets it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class MigMaster
    {
        [DataMember]
        public string ArabicName { get; set; }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Vt { get; set; }
    }
}
