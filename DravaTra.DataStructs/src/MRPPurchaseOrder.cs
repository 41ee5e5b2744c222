/*
 * Carries one purchase order line: product, parent and main product ids, dates as int, vendor,
 * quantity and rate as double, production order and PDR ids as long, voucher type and number,
 * warehouse, unit and document body fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [DataContract]
    [Serializable]
     public class MRPPurchaseOrder
    {
        [DataMember]
        public int iProductID { get; set; }

        [DataMember]
        public int iParentId { get; set; }

        [DataMember]
        public int iMainProductId { get; set; }

        [DataMember]
        public int iDate { get; set; }

        [DataMember]
        public int iDueDate { get; set; }

        [DataMember]
        public int iVendorID { get; set; }

        [DataMember]
        public double dQuantity { get; set; }

        [DataMember]
        public double dBuyingRate { get; set; }

        [DataMember]
        public long ProductionOrderID { get; set; }

        [DataMember]
        public long PDRID { get; set; }
        
        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public string sVoucherNo { get; set; }

        [DataMember]
        public int iWarehouseID { get; set; }

        [DataMember]
        public int iUnitId { get; set; }

        /// <summary>
        /// An array whose elements are each a List of DocFields. The array and every element start
        /// null and must be created before any fields are added.
        /// </summary>
        [DataMember]
        public List<DocFields>[] arrDocBodyFields { get; set; }

    }
}
