/*
 * Holds an item array and a totalAmount that is stored as given, not computed from the items.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class FroogalAPICart
    {
        [DataMember]
        public FroogalAPIItem[] items { set; get; }
        [DataMember]
        public decimal totalAmount { set; get; }
    }
}
