/*
 * Holds the same ten member types as MRPIssToProd. Contract member names follow the property
 * names, and most of them differ in spelling or case (iProductID against iProductId,
 * dScrapPercentage against ScrapPercentage), so the two classes are not interchangeable on the
 * wire.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Data Structure for Issue To Production
    /// </summary>
    [DataContract]
    [Serializable]
    public class MRPIssueToProduction
    {
        [DataMember]
        public int iProductID { get; set; }

        [DataMember]
        public long iProductionOrderiD { get; set; }

        [DataMember]
        public int iUnitID { get; set; }

        [DataMember]
        public double dQuantity { get; set; }

        [DataMember]
        public double dScrapPercentage { get; set; }

        [DataMember]
        public int iProcureType { get; set; }

        [DataMember]
        public int iWarehouseID { get; set; }

        [DataMember]
        public int iSpecificVendorID { get; set; }

        [DataMember]
        public int iPDRID { get; set; }

        [DataMember]
        public bool bEditedQuantity { get; set; }
    }
}
