/*
 * Groups five non-generic Hashtables, for products, accounts, tags, currency and units, into one
 * serializable object. The code does not fix their key or value types, and each is null until
 * assigned.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [DataContract]
    public class PBMasters
    {

        [DataMember]
        public Hashtable lstProducts { get; set; }

        [DataMember]
        public Hashtable lstAccounts { get; set; }

        [DataMember]
        public Hashtable lstTags { get; set; }

        [DataMember]
        public Hashtable lstCurrency { get; set; }

        [DataMember]
        public Hashtable lstUnits { get; set; }

    }
}
