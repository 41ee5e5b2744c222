/*
 * Defines MRPExplodeBOM, one row for a product within an exploded bill of materials. It carries
 * the product's parent, alternate and variant links, its quantity and cost figures, and
 * fixed-quantity and round-off flags. It also holds procurement and routing data, its unit and its
 * BOM level. Every property is a [DataMember] with no logic or validation, so keeping fields such
 * as iBOMLevel and the parent ids consistent rests with the code that fills the rows.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class MRPExplodeBOM
    {
        [DataMember]
        public bool bSelect { get; set; }


        [DataMember]
        public int iProduct { get; set; }

 
        [DataMember]
        public string sProductName { get; set; }


        [DataMember]
        public string sProductCode { get; set; }

        [DataMember]
        public decimal dQuantity { get; set; }

        [DataMember]
        public decimal dCostPrice { get; set; }

        /// <summary>
        /// Nothing in the class computes dTotalQuantity or dTotalCostPrice from dQuantity and
        /// dCostPrice; callers set each one independently.
        /// </summary>
        [DataMember]
        public decimal dTotalQuantity { get; set; }

        [DataMember]
        public decimal dTotalCostPrice { get; set; }

        //Parent product ID
        [DataMember]
        public int iParentProductID { get; set; }

        [DataMember]
        public int iAlternateOf { get; set; }

        [DataMember]
        public string sProductType { get; set; }


        [DataMember]
        public bool bIsParent { get; set; }

        //Variant ID
        [DataMember]
        public int iVariantId { get; set; }

        [DataMember]
        public string sProductionType { get; set; }

        [DataMember]
        public decimal dStockAvailability { get; set; }

        /// <summary>
        /// Separate from iParentProductID; the class does not tie iParentID and iChildID to it.
        /// </summary>
        [DataMember]
        public int iParentID { get; set; }

        [DataMember]
        public int iChildID { get; set; }

        [DataMember]
        public bool bFixedQty { get; set; }

        /// <summary>
        /// Unlike the other members it has no type prefix. DataContractSerializer uses the property
        /// name as the wire name unless DataMember(Name = ...) is given, so renaming any property
        /// here changes the serialized form.
        /// </summary>
        [DataMember]
        public bool InActive { get; set; }

        [DataMember]
        public bool bRoundOff { get; set; }

        /// <summary>
        /// A decimal percentage, the same type as dScrapPercentage in MRPDocsData.
        /// </summary>
        [DataMember]
        public decimal dScrapPercentage { get; set; }

        /// <summary>
        /// Procurement type
        /// 0-Manfacturing
        /// 1-Purchase
        /// 2-Job Work
        /// </summary>
        [DataMember]
        public int iProcureType { get; set; }

        [DataMember]
        public string sReplenishmentType { get; set; }

        [DataMember]
        public int iRoutingCount { get; set; }

        /// <summary>
        /// BOM Level
        /// </summary>
        [DataMember]
        public int iBOMLevel { get; set; }

        [DataMember]
        public int iRoutingId { get; set; }
        [DataMember]
        public int iUnitId { get; set; }
        [DataMember]
        public string sUnit { get; set; }
        [DataMember]
        public int iBomBodyId { get; set; }

        [DataMember]
        public bool bBIProduct { get; set; }


        /// <summary>
        /// Indicates the alternative product is found for child product.
        /// </summary>
        [DataMember]
        public bool bAlterenateProductId { get; set; }

        /// <summary>
        /// Mapped Inventory Tag value Planning : use only for resolving modified inventory tag value to the BOM component ( separates the / delimited values). Production order remains unaffected. 
        /// </summary>
        [DataMember]
        public int iInvTagValue { get; set; }

        /// <summary>
        /// Null until assigned, independently of the single iInvTagValue above; readers should not
        /// assume the two agree.
        /// </summary>
        [DataMember]
        public List<int> lstInvTagValues { get; set; }

        [DataMember]
        public bool bInvGroup { get; set; }
    }
}
