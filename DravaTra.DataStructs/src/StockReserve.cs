using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Data Structure for ReserverStock, Sales Order, Forward Demand
    /// (SO, MRP Planning reservations and JOB calls this DS)
    /// </summary>
    [DataContract]
    [Serializable]
    public class StockReserve
    {
        /// <summary>
        /// Per its summary, shared by sales order, planning reservations and jobs; ReserveType
        /// tells which one made a row.
        /// </summary>
        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public decimal dQuantity { get; set; }

        [DataMember]
        public int iDate { get; set; }

        [DataMember]
        public int iWareHouseId { get; set; }

        [DataMember]
        public int iUseId { get; set; }

        [DataMember]
        public string sStockType { get; set; }

        [DataMember]
        public int iTransactionId { get; set; }

        [DataMember]
        public int ReserveType { get; set; }

        /// <summary>
        /// QNo is serialized with each reservation; its meaning is not defined in this class.
        /// </summary>
        [DataMember]
        public int QNo { get; set; }

    }
}
