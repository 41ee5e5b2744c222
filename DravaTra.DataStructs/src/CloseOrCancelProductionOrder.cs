/*
 * Carries one production order row, with its product, planned, produced and remaining quantities
 * and its dates, as a plain data contract with no behavior. Each property is a [DataMember], so
 * DataContractSerializer writes each one under its property name.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class CloseOrCancelProductionOrder
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public long MainProdID { get; set; }

        [DataMember]
        public long ProductionOrderId { get; set; }

        [DataMember]
        public string ProductionOrderNo { get; set; }

        [DataMember]
        public int iParentTreeId { get; set; }

        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Planned, produced and remaining quantities are stored separately, and nothing here
        /// computes dRemainingQuantity from the other two.
        /// </summary>
        [DataMember]
        public decimal dPlannedQuantity { get; set; }

        [DataMember]
        public int iLevel { get; set; }

        [DataMember]
        public decimal dProducedQuantity { get; set; }

        [DataMember]
        public decimal dRemainingQuantity { get; set; }

        /// <summary>
        /// An int rather than a bool, so it accepts any integer the sender supplies.
        /// </summary>
        [DataMember]
        public int bMainProduct { get; set; }

        [DataMember]
        public long OrderStartDt { get; set; }

        [DataMember]
        public long OrderEndDt { get; set; }

        [DataMember]
        public int DueDate { get; set; }

        [DataMember]
        public int Unit { get; set; }

        [DataMember]
        public decimal Rate { get; set; }

        [DataMember]
        public int iWareHouseID { get; set; }

        [DataMember]
        public string sOrderStartDt { get; set; }

        [DataMember]
        public string sOrderEndDt { get; set; }

        [DataMember]
        public string sUnitName { get; set; }
    }
}
