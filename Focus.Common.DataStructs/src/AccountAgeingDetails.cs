/*
 * A serializable holder of ten values with no behaviour of its own: the decimal amounts Slab1 to
 * Slab7, GreterThanLastSlab and Balance, and the string MonthlySlab.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class AccountAgeingDetails
    {
        /// <summary>
        /// Each property's name is its data contract member name, so renaming one breaks data
        /// written under the old name.
        /// </summary>
        [DataMember]
        public decimal Slab1 { get; set; }

        [DataMember]
        public decimal Slab2 { get; set; }

        [DataMember]
        public decimal Slab3 { get; set; }

        [DataMember]
        public decimal Slab4 { get; set; }

        [DataMember]
        public decimal Slab5 { get; set; }

        [DataMember]
        public decimal Slab6 { get; set; }

        [DataMember]
        public decimal Slab7 { get; set; }

        [DataMember]
        public decimal GreterThanLastSlab { get; set; }

        [DataMember]
        public string MonthlySlab { get; set; }

        [DataMember]
        public decimal Balance { get; set; }
    }
}
