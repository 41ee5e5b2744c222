/*
 * One cart line; under [DataContract] only these [DataMember] properties are serialized, under
 * their lowercase names as written.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class FroogalAPIItem
    {
        [DataMember]
        public int id { set; get; }
        [DataMember]
        public decimal rate { set; get; }
        [DataMember]
        public string name { set; get; }
        [DataMember]
        public int quantity { set; get; }
    }
}
