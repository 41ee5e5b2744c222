/*
 * A data-contract row describing one routing for a product: its id, code, description, version,
 * default flag and product code and name. Every property is a data member, so all of them cross
 * the serialization boundary. Two extra flags, a selection and a changed marker, travel with the
 * row.
 */
using System.Runtime.Serialization;

using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace DravaTra.DataStructs
{
    [System.Serializable]
    [DataContractAttribute()]
    public class MRPChangeRoutingList
    {
        [DataMemberAttribute()]
        public bool bSelect { get; set; }

        [DataMemberAttribute()]
        public int iRoutingId { get; set; }

        [DataMemberAttribute()]
        public string sCode { get; set; }

        [DataMemberAttribute()]
        public string sDesc { get; set; }

        [DataMemberAttribute()]
        public bool bSetAsDefault { get; set; }

        [DataMemberAttribute()]
        public int iVersion { get; set; }

        [DataMemberAttribute()]
        public int iProductId { get; set; }

        [DataMemberAttribute()]
        public string sProductName { get; set; }

        [DataMemberAttribute()]
        public string sProductCode { get; set; }

        /// <summary>
        /// Kept under this spelling; data-contract serialization uses the member name, so renaming
        /// it changes the serialized name.
        /// </summary>
        [DataMemberAttribute()]
        public bool isChaged { get; set; }

        [DataMemberAttribute()]
        public bool bMainOutPut { get; set; }		
    }	
	
}
