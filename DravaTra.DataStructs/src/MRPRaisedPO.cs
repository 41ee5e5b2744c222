/*
 * Defines MRPRaisedPO, a serializable record for a raised order. It holds a key, the transaction
 * it belongs to, the quantity and remaining quantity, and a status code. It also holds the vendor,
 * a buying rate, slot and record counts, production order and type ids, and the voucher type.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class MRPRaisedPO
    {
        /// <summary>
        /// Auto increment ID (Primary key)
        /// </summary>
        [DataMember]
        public int iMRPID { get; set; }

        /// <summary>
        /// SalesOrder ID
        /// </summary>
        [DataMember]
        public int iTransID { get; set; }
        /// <summary>
        /// Quanity has to implement
        /// </summary>
        [DataMember]
        public double dQuantity { get; set; }
        /// <summary>
        /// Status
        ///1-Released
        ///2-Initial
        ///3-Withdrwan
        ///4-Planned
        ///5-Requested
        /// </summary>
        [DataMember]
        public int iStatus { get; set; }

        /// <summary>
        /// Set independently of dQuantity; nothing here keeps dRemainingQty between 0 and
        /// dQuantity.
        /// </summary>
        [DataMember]
        public double dRemainingQty { get; set; }

        [DataMember]
        public int iSlotcount { get; set; }

        [DataMember]
        public int iVendorID { get; set; }

        [DataMember]
        public int iRecordCount { get; set; }

        [DataMember]
        public decimal dBuyingRate { get; set; }

        /// <summary>
        /// 64-bit, matching ProductionOrderID in MRPPRTBOMData.
        /// </summary>
        [DataMember]
        public Int64 iProductionOrderID { get; set; }

        [DataMember]
        public int iProductionTypeID { get; set; }

        [DataMember]
        public int iVoucherType { get; set; }

    }
}
