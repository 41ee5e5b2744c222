using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The batch preferences a voucher reads from the general preferences.
    /// </summary>
    [Serializable, DataContract]
    public class BatchOptions
    {
        /// <summary>
        /// A batch picked in a body row fills the row's other fields from the batch.
        /// </summary>
        [DataMember]
        public bool LoadRelatedDetails { get; set; }

        /// <summary>
        /// Expiry dates are month and year only (the day is not entered).
        /// </summary>
        [DataMember]
        public bool IgnoreDayInExp { get; set; }
    }
}
