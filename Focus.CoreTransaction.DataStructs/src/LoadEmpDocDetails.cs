using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// One document allocated to an employee (clsAssignedUsers.LoadDetailsbyEmpId); the dates are
    /// stored as the program's integer dates.
    /// </summary>
    [Serializable, DataContract]
    public class LoadEmpDocDetails
    {
        [DataMember]
        public int HeaderId { get; set; }

        [DataMember]
        public string DocNo { get; set; }

        [DataMember]
        public long ReceivingDate { get; set; }

        [DataMember]
        public long PickDate { get; set; }

        [DataMember]
        public decimal Vol { get; set; }
    }
}
