/*
 * Describes production order rows in two shapes. RaiseProdOrder carries order identity, product,
 * dates as display strings, and status both as int codes and as text. ProdOrderCalOrders holds a
 * similar row with cancel, outsourcing and rollback fields. Both are data contracts with no logic.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class RaiseProdOrder
    {
        [DataMember]
        public int iSequence { get; set; }

        /// <summary>
        /// iSequence and iTotalRecord are plain ints set by the sender; this class neither numbers
        /// rows nor counts them.
        /// </summary>
        [DataMember]
        public int iTotalRecord { get; set; }

        [DataMember]
        public long iProductionOrderId { get; set; }

        [DataMember]
        public string sProdOrderNo { get; set; }

        [DataMember]
        public string sRefOrderNo { get; set; }

        [DataMember]
        public string sProductName { get; set; }

        [DataMember]
        public string sProductCode { get; set; }

        [DataMember]
        public string sType { get; set; }

        /// <summary>
        /// The int status and the sOrderStatus text are independent properties, so changing one
        /// does not update the other. The same holds for iPlannedStatus and sPlannedStatus.
        /// </summary>
        [DataMember]
        public int iOrderStatus { get; set; }

        /// <summary>
        /// Dates here are strings, so their format is whatever the producer wrote. Comparing them
        /// as text need not follow date order.
        /// </summary>
        [DataMember]
        public string sStartDate { get; set; }

        [DataMember]
        public string sEndDate { get; set; }

        [DataMember]
        public string sDate { get; set; }

        [DataMember]
        public string sDueDate { get; set; }

        [DataMember]
        public string sOrderStatus { get; set; }

        [DataMember]
        public string sWarehouse { get; set; }

        [DataMember]
        public string sPlannedStatus { get; set; }

        [DataMember]
        public int iPlannedStatus { get; set; }

        [DataMember]
        public string sSpecialInstruction { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ProdOrderCalOrders
    {
        [DataMember]
        public long iProdOrderId { get; set; }

        [DataMember]
        public string sProdOrderNo { get; set; }

        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public string sProductName { get; set; }

        [DataMember]
        public string sProductCode { get; set; }

        [DataMember]
        public int iOrderStatus { get; set; }

        [DataMember]
        public string sOrderStatus { get; set; }

        [DataMember]
        public string sRefOrderNo { get; set; }

        [DataMember]
        public string sType { get; set; }

        [DataMember]
        public string sStartDate { get; set; }

        [DataMember]
        public string sEndDate { get; set; }

        [DataMember]
        public string sDueDate { get; set; }

        /// <summary>
        /// A bool cancel flag, while outsourcing and rollback state travel as strings.
        /// </summary>
        [DataMember]
        public bool bCancelled { get; set; }

        [DataMember]
        public string sOutSourced { get; set; }

        [DataMember]
        public string sRollBackStatus { get; set; }

        [DataMember]
        public string sStratTime { get; set; }

        [DataMember]
        public string sEndTime { get; set; }

    }
}
