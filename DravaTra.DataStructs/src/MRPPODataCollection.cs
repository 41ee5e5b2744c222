/*
 * Groups planned order rows as a list of lists of MRPPOData; the outer list is null until it is
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [DataContract]
    [Serializable]
    public class MRPPODataCollection
    {
        [DataMember]
        public List<List<MRPPOData>> arrPOTables { get; set; }
    }
}
