/*
 * Carries a due date and three discount slots as flat numbered members rather than as a list, so
 * one pattern repeats: a short type id, an int type value, an int amount and a date string.
 * Changing the number of slots means adding or removing members, which changes the serialized
 * contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A payment term as shown: due date and up to three early-payment discounts, each as type, value and text.
    /// </summary>
    [Serializable, DataContract]
    public class PaymnetTermDetails
    {
        [DataMember]
        public short DueDateType { get; set; }

        [DataMember]
        public int DueDateVal { get; set; }

        [DataMember]
        public string DueDate { get; set; }

        /// <summary>
        /// Only one due-date type and one due-date value exist, while the due-date text has three
        /// members.
        /// </summary>
        [DataMember]
        public string DueDate2 { get; set; }

        [DataMember]
        public string DueDate3 { get; set; }

        [DataMember]
        public short DisCountTypeId1 { get; set; }

        [DataMember]
        public int DiscountTypeVal1 { get; set; }

        /// <summary>
        /// The first slot's amount and date carry no 1 suffix, unlike its type members; slots two
        /// and three use the suffixes 2 and 3 throughout. Amounts are int, so a fractional discount
        /// cannot be held.
        /// </summary>
        [DataMember]
        public int Discount { get; set; }

        [DataMember]
        public string DiscountDate { get; set; }

        [DataMember]
        public short DisCountTypeId2 { get; set; }

        [DataMember]
        public int DiscountTypeVal2 { get; set; }

        [DataMember]
        public int Discount2 { get; set; }

        [DataMember]
        public string DiscountDate2 { get; set; }

        [DataMember]
        public short DisCountTypeId3 { get; set; }

        [DataMember]
        public int DiscountTypeVal3 { get; set; }

        [DataMember]
        public int Discount3 { get; set; }

        [DataMember]
        public string DiscountDate3 { get; set; }
    }
}
