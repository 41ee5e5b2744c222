/*
 * Defines a serializable record with an integer id, decimal minimum and maximum values, two long
 * date values and a second int id. Nothing enforces that the minimum is at most the maximum.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable, DataContract]
    public class WorkCenterInfo
    {
        [DataMember]
        public int iWorkCenterId { get; set; }

        [DataMember]
        public decimal dMinCapacity { get; set; }

        [DataMember]
        public decimal dMaxCapacity { get; set; }

        [DataMember]
        public long iStartDate { get; set; }

        [DataMember]
        public long iEndDate { get; set; }

        [DataMember]
        public int iVaraintId { get; set; }
    }
}
