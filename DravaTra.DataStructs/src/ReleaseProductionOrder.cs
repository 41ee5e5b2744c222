/*
 * Holds a purchase line tied to a production order in PurOrdTagsStruct. ReleaseProductionOrderGrid
 * holds grid data with a batch series, a count and a suspend flag.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class PurOrdTagsStruct
    {
        [DataMember]
        public long ProdOrderID { get; set; }

        [DataMember]
        public string ProdOrderNo { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public string ProductCode { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public decimal dPurchaseQty { get; set; }

        [DataMember]
        public int Vendor { get; set; }

        [DataMember]
        public int StockAccount { get; set; }

        [DataMember]
        public int DueDate { get; set; }
    }

    /// <summary>
    /// Unlike the other classes, it carries no [Serializable] or [DataContract] attribute.
    /// </summary>
    public class ReleaseProductionOrderGrid
    {
        /// <summary>
        /// A jagged array: each row may differ in length or be null, and its cells are untyped
        /// objects.
        /// </summary>
        public Object[][] Data { get; set; }

        public string sBatchSeries { get; set; }

        public int DieCount { get; set; }

        public Boolean Suspend { get; set; }
    }
}
