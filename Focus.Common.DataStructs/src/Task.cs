using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A scheduled call: which method of which assembly or service, with what parameters, on what recurrence, when it last and next fires.
    /// </summary>
    [Serializable, DataContract]
    public class Task
    {
        [DataMember]
        public int Module { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int CompanyId { get; set; }

        [DataMember]
        public AddressType Type { get; set; }

        [DataMember]
        public string AssemblyName { get; set; }

        [DataMember]
        public string Method { get; set; }

        [DataMember]
        public string URL { get; set; }

        [DataMember]
        public string ServiceContract { get; set; }

        [DataMember]
        public object[] Params { get; set; }

        [DataMember]
        public TaskSchedule RecurrenceType { get; set; }

        [DataMember]
        public FDateTime LastFired { get; set; }

        [DataMember]
        public FDateTime NextFire { get; set; }

        [DataMember]
        public int ReccurenceCount { get; set; }
    }
}
