using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The share of an account's budget appropriated to a department (DeptId -1 carries an error text in Value).
    /// </summary>
    [Serializable, DataContract]
    public class DeptAppropriation
    {
        [DataMember]
        public int DeptId { get; set; }

        [DataMember]
        public double Value { get; set; }
    }
}
