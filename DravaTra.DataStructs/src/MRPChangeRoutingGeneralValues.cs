/*
 * A single data-contract row that pairs a selection flag with a named standard field, its decimal
 * value and an integer unit id.
 */
using System.Runtime.Serialization;

using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace DravaTra.DataStructs
{
    [System.Serializable]
    [DataContractAttribute()]
    public class MRPChangeRoutingGeneralValues
    {
        /// <summary>
        /// Selection flag for a row in a list, serialized with the other members.
        /// </summary>
        [DataMemberAttribute()]
        public bool bSelect { get; set; }

        // 1. Standard Fields
        [DataMemberAttribute()]
        public string sStandardField { get; set; }

        [DataMemberAttribute()]
        public decimal dStandardValue { get; set; }

        [DataMemberAttribute()]
        public int iUnit { get; set; }
    }
}
