/*
 * Defines MRPPRTBOMData, a row linking a material to its parent and main product. It also links
 * the material to production and sub-production order ids. It carries the required quantity, scrap
 * percentage, int dates, warehouse, unit, priority, level and several flags. No member computes or
 * checks another.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class MRPPRTBOMData
    {
        [DataMember]
        public int iDate { get; set; }

        [DataMember]
        public int iDueDate { get; set; }

        [DataMember]
        public int MainProductID { get; set; }

        /// <summary>
        /// Parent Product/Production Order
        /// </summary>
        [DataMember]
        public int ParentID { get; set; }

        /// <summary>
        /// Material have to procure
        /// </summary>
        [DataMember]
        public int MaterialID { get; set; }

        [DataMember]
        public bool bRoundOff { get; set; }


        /// <summary>
        /// A decimal quantity; ScrapPercentage is also decimal, so the two combine without casts.
        /// </summary>
        [DataMember]
        public decimal RequiredQty { get; set; }

        /// <summary>
        /// Main parent  Production order id
        /// </summary>
        [DataMember]
        public Int64 ProductionOrderID { get; set; }

         /// <summary>
        /// Mark the mrp material to apply safety stock level
        /// 1- Apply safety stock
        /// </summary>
        [DataMember]
        public int MRPDone { get; set; }

        [DataMember]
        public decimal ScrapPercentage { get; set; }

        /// <summary>
        /// SelectedRoutingID, VaraintId, PDRParentID and PDRChildID are double while the matching
        /// ids in MRPExplodeBOM are int, so copying between them needs an explicit cast, which
        /// truncates any fraction.
        /// </summary>
        [DataMember]
        public double SelectedRoutingID { get; set; }

        [DataMember]
        public double VaraintId { get; set; }

        [DataMember]
        public double PDRParentID { get; set; }

        [DataMember]
        public double PDRChildID { get; set; }

        [DataMember]
        public bool bMPS { get; set; }

        /// <summary>
        /// 64-bit like ProductionOrderID.
        /// </summary>
        [DataMember]
        public Int64 SubProductionOrderID { get; set; }

        [DataMember]
        public int iProcureType { get; set; }

        [DataMember]
        public int WarehouseID { get; set; }

        [DataMember]
        public int iPriority { get; set; }

        [DataMember]
        public bool bFixedQty { get; set; }

        [DataMember]
        public int UnitID { get; set; }

        [DataMember]
        public int iLevel { get; set; }

    }
}
