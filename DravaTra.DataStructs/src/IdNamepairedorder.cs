/*
 * Pairs an integer Id with a string Name for serialization; Id is zero and Name is null unless
 * they are assigned.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [DataContract]
    [Serializable]
    public class IdNamepairedorder
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

    }
}
