/*
 * Defines a flat record of booleans, decimal amounts, integer ids and text, with no methods and no
 * shared state. Every property is an auto-property marked [DataMember], so each one is written and
 * read under its exact property name. Without an Order setting, DataContractSerializer writes them
 * in alphabetical order. Data-contract deserialization runs no constructor, so any member missing
 * from the input stays at its type default: false, 0, or null for strings.
 */
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Carries [DataContract] but not [Serializable], unlike most record types here, so only
    /// contract-based serializers pick up its members.
    /// </summary>
    [DataContract]
    public class MRPPOExplodeBOM
    {
        [DataMember]
        public bool bAlternateProductId { get; set; }
        [DataMember]
        public bool bBIProduct { get; set; }
        [DataMember]
        public bool bFixedQty { get; set; }
        [DataMember]
        public bool bIsParent { get; set; }
        [DataMember]
        public bool bRoundOff { get; set; }
        [DataMember]
        public bool bSelect { get; set; }
        [DataMember]
        public decimal dCostPrice { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public decimal dScrapPercentage { get; set; }
        [DataMember]
        public decimal dStockAvailability { get; set; }
        [DataMember]
        public decimal dTotalCostPrice { get; set; }
        [DataMember]
        public decimal dTotalQuantity { get; set; }
        [DataMember]
        public int iAlternateOf { get; set; }
        [DataMember]
        public int iBomBodyId { get; set; }
        [DataMember]
        public int iBOMLevel { get; set; }
        [DataMember]
        public int iChildID { get; set; }
        [DataMember]
        public bool InActive { get; set; }
        [DataMember]
        public int iParentID { get; set; }
        [DataMember]
        public int iParentProductID { get; set; }
        [DataMember]
        public int iProcureType { get; set; }
        [DataMember]
        public int iProduct { get; set; }
        [DataMember]
        public int iRoutingCount { get; set; }
        [DataMember]
        public int iRoutingId { get; set; }
        [DataMember]
        public int iUnitId { get; set; }
        [DataMember]
        public int iVariantId { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public string sProductionType { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductType { get; set; }
        [DataMember]
        public string sReplenishmentType { get; set; }
        [DataMember]
        public string sUnit { get; set; }
        /// <summary>
        /// Typed long, while the other id properties here are int. Assigning it to an int needs an
        /// explicit cast, and unchecked casts drop the high-order bits.
        /// </summary>
        [DataMember]
        public long iProductionOrderId { get; set; }
        [DataMember]
        public string sProductionOrderNo { get; set; }

        [DataMember]
        public decimal fAdjustedQuantity { get; set; }

        [DataMember]
        public decimal fRaisedQuantity { get; set; }

        
    }
}
